/*
 * Shows the detail screen for the character chosen on the party screen. On show it activates
 * MainObject, gives the bag one of item 1 while STATUS_2 is unseen and the bag has none, places a
 * full-body sprite instance under Hero, passes the id to a PlayMaker FSM, then runs a chain of
 * status tutorials. Hiding deactivates the screen, switches UIManager back to PartyUI and destroys
 * the sprite instance.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using system = System;
using System.Collections;
using System.Collections.Generic;

public class StatusUI : UIScene
{
    public struct TutorialSet
    {
        public const string TUTORIAL_STATUS_1 = "Tutorial Status 1";
        public const string TUTORIAL_STATUS_2 = "Tutorial Status 2";
        public const string TUTORIAL_STATUS_3 = "Tutorial Status 3";
    }

    public GameObject MainObject;
    public GameObject Hero;
    private PlayMakerFSM fsm;

    private GameObject currentFullSprite;
    private Dictionary<int, GameObject> HeroSpriteList = new Dictionary<int, GameObject>();

    public override void Initial()
    {
        MainObject.SetActive(true);
        fsm = ActionHelpers.GetGameObjectFsm(MainObject, "FSM");
    }

    public override void OnClick(GameObject go)
    {
    }

    public override void Show(system.Action callback)
    {
        base.Show(AfterBaseShow);
    }

    public override void Hide(system.Action callback)
    {
        base.Hide(AfterBaseHide);
        callback();
    }

    protected override void AfterBaseShow()
    {
        MainObject.SetActive(true);
        CheckBear();
        StartCoroutine(SendParamenterToFSM());
    }

    private void CheckBear()
    {
        // Ensures the player holds at least one of item 1 before the tutorial that uses it has
        // been seen.
        if (!SaveGameManager.instance.IsTutorialOpened(TutorialSet.TUTORIAL_STATUS_2))
        {
            var bag = SaveGameManager.instance.bag;
            var bearAmount = bag.GetAmount(1);
            
            if (bearAmount == 0)
            {
                bag.Modify(1, 1);
            }
        }
    }

    protected override void AfterBaseHide()
    {
        MainObject.SetActive(false);
        UIManager.Instance.ChangeState(UIManager.State.PartyUI);
        Destroy(currentFullSprite);
    }

    /// <summary>
    /// The end-of-frame waits let reparenting settle before scale and position are reset and the
    /// FSM is restarted with the new id.
    /// </summary>
    IEnumerator SendParamenterToFSM()
    {
        int selectedCharacterId = UIManager.Instance.PartyScene.SelectedCharacterId;

        currentFullSprite = GetSprite(selectedCharacterId);
        // Reparenting through transform.parent keeps the world position, so the prefab's own local
        // position is saved and restored afterwards.
        var position = currentFullSprite.transform.localPosition;
        currentFullSprite.transform.parent = this.Hero.transform;
        yield return new WaitForEndOfFrame();
        currentFullSprite.transform.localScale = Vector3.one;
        currentFullSprite.transform.localPosition = position;
        fsm.FsmVariables.GetFsmInt("nCharacterId").Value = selectedCharacterId;
        fsm.SendEvent("RESET");

        yield return new WaitForEndOfFrame();
        MainObject.transform.localPosition = Vector3.zero;

        TutorialProcess();
    }

    private void TutorialProcess()
    {
        CharacterManager characterManager = SaveGameManager.instance.characterList;
        JSONObject characterData;
        characterManager.GetCharacterData(UIManager.Instance.PartyScene.SelectedCharacterId, out characterData);

        // At maximum level the first tutorial is skipped and the chain starts at STATUS_2; each
        // tutorial's close handler opens the next.
        if(characterData["level"].n == characterData["level_max"].n)
            OnTutorialLevelupFinish();
        else
            TutorialUI.Instance.Display(TutorialSet.TUTORIAL_STATUS_1, OnTutorialLevelupFinish);
    }

    void OnTutorialLevelupFinish()
    {
        TutorialUI.Instance.Display(TutorialSet.TUTORIAL_STATUS_2, OnTutorialItemFinish);
    }

    void OnTutorialItemFinish()
    {
        TutorialUI.Instance.Display(TutorialSet.TUTORIAL_STATUS_3, OnTutorialQuitFinish);
    }

    void OnTutorialQuitFinish()
    {
        TutorialUI.Instance.SetBlackgroundActive(false);
    }

    /// <summary>
    /// Caches the loaded prefab per id and returns a new instance on every call, e.g. id 3 loads
    /// "FullCharacter/Full03".
    /// </summary>
    public GameObject GetSprite(int characterId)
    {
        GameObject go = null;

        if (HeroSpriteList.ContainsKey(characterId))
        {
            go = HeroSpriteList[characterId];
        }
        else
        {
            go = Resources.Load("FullCharacter/Full" + characterId.ToString("00")) as GameObject;
            HeroSpriteList.Add(characterId, go);
        }

        return Instantiate(go);
    }
}
