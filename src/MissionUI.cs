/*
 * Shows one world's board of stage buttons at a time, lets the player page between worlds and
 * starts a battle from a stage. On show it gets the furthest unlocked world and stage from
 * MissionInfo and uses them to fill in a battle world or stage that is still 0. It then opens the
 * saved world, or world 1 before the mission tutorial has been opened. currentWorld is 1-based,
 * while board indices are 0-based. missionButtons is rebuilt by each ShowWorld call and is the
 * list OnClick searches.
 */
using UnityEngine;

public class MissionUI : UIScene
{
    public GameObject BackButton;
    public GameObject NextButton;
   

    /// <summary>
    /// Buttons of the board currently shown, in sibling order; null until ShowWorld first runs.
    /// </summary>
    private GameObject[] missionButtons;
    private int currentWorld = 1;

    private static readonly Vector3 CharacterScale = new Vector3(1.5f, 1.5f, 1f);
    private static readonly Vector3 CharacterLocalposition = new Vector3(0,140);
    public GameObject CharacterPrefab;    
    private GameObject Character;

    /// <summary>
    /// Furthest unlocked world and stage. They set the wrap target when paging and the unlock limit
    /// in ShowWorld.
    /// </summary>
    private int latestWorld;
    private int latestStage;
    public override void Initial()
    {
        // One marker instance serves every board; SetCharacterPosition moves it from stage to
        // stage by reparenting it.
        Character = Instantiate(CharacterPrefab);
        Character.SetActive(false);
    }

    protected override void AfterBaseHide()
    {
        HideWorld(currentWorld - 1);
    }

    protected override void AfterBaseShow()
    {
        var missionInfo = new MissionInfo(SaveGameManager.instance.availableStage);
        missionInfo.FindLastWorldAndStage(out latestWorld, out latestStage);
        // 0 means no battle world or stage has been chosen yet, so the furthest unlocked one is
        // used.
        if (SaveGameManager.instance.battleWorld == 0) SaveGameManager.instance.battleWorld = latestWorld;
        if (SaveGameManager.instance.battleStage == 0) SaveGameManager.instance.battleStage = latestStage;


        if (SaveGameManager.instance.IsTutorialOpened(TutorialSet.TUTORIAL_MISSION_1))
            currentWorld = SaveGameManager.instance.battleWorld;
        else
            currentWorld = 1;

        UpdateCommand();
        ShowWorld(currentWorld - 1);
        this.UpdateWorldInputButton(currentWorld);

        TutorialUI.Instance.Display(TutorialSet.TUTORIAL_MISSION_1, OnTutorialFinish);
    }

    private void OnTutorialFinish()
    {
        TutorialUI.Instance.SetBlackgroundActive(false);
    }
	public override void OnClick(GameObject go)
    {
        if (go == BackButton)
        {       
            HideWorld(currentWorld - 1);
            // Back from world 1 wraps to latestWorld: with latestWorld 3, world 2 goes to 1 and
            // world 1 goes to 3.
            currentWorld = currentWorld-1>=1? currentWorld - 1: latestWorld;
            ShowWorld(currentWorld - 1);
            UpdateWorldInputButton(currentWorld);
            return;
        }
        if (go == NextButton)
        {     
            HideWorld(currentWorld - 1);
            // Next past latestWorld wraps to 1: with latestWorld 3, world 3 goes to 1.
            currentWorld = currentWorld + 1 <= latestWorld ? currentWorld + 1 : 1;
            ShowWorld(currentWorld - 1);
            UpdateWorldInputButton(currentWorld);
            return;
        }

        // A stage's number comes from its 1-based sibling position, so the third button starts
        // stage 3.
        foreach (var stage in missionButtons)
        {
            if (go == stage)
            {     
                SaveGameManager.instance.battleWorld = currentWorld;
                SaveGameManager.instance.battleStage = stage.transform.GetSiblingIndex() + 1;

                // Restores the stage the marker was on before, bringing back the label that
                // SetCharacterPosition hid.
                if (Character.transform.parent != null)
                    this.ActiveStageButton(Character.transform.parent);

                this.SetCharacterPosition(stage.transform);
                StartCoroutine(UIManager.Instance.LoadBattleSceneWithNewFading());
                return;
            }
        }
    }

    /// <summary>
    /// Hides Next on the furthest world and Back on world 1. The parameter shadows the field of the
    /// same name.
    /// </summary>
    private void UpdateWorldInputButton(int currentWorld)
    {
        if (currentWorld == latestWorld)
            NextButton.SetActive(false);
        else
            NextButton.SetActive(true);

        if (currentWorld == 1)
            BackButton.SetActive(false);
        else
            BackButton.SetActive(true);

    }

    public override void Show(System.Action callback)
    {
        // The callback passed in is not forwarded; AfterBaseShow is given to the base instead.
        base.Show(AfterBaseShow);
    }

    public override void Hide(System.Action callback)
    {
        base.Hide(AfterBaseHide);
        // The caller's callback runs as soon as base.Hide returns.
        callback();
    }
    private void UpdateCommand()
    {
        // With only one world unlocked, neither paging button is shown.
        if(latestWorld==1)
        {
            BackButton.SetActive(false);
            NextButton.SetActive(false);
        }
    }
    public struct TutorialSet
    {
        public const string TUTORIAL_MISSION_1 = "Tutorial Mission 1";
    }
    

    private void ShowWorld(int worldIndex)
    {
        // Child 0 of this object holds one board per world, in world order, and child 1 of each
        // board holds its stage buttons.
        var missionBoard = gameObject.transform.GetChild(0).GetChild(worldIndex);
        int count = 0;
        // World and stage are packed into one number: furthest world 2, stage 5 gives 205. Every
        // stage of world 1 (101, 102, ...) and stages 1 to 5 of world 2 then pass the check.
        int worldMark = latestWorld * 100 + latestStage;
        missionBoard.gameObject.SetActive(true);

        missionButtons = new GameObject[missionBoard.GetChild(1).childCount];

        foreach (Transform stageButton in missionBoard.GetChild(1))
        {
            missionButtons[count++] = stageButton.gameObject;
            // count has already been incremented, so here it is the 1-based stage number.
            int stageMark = (worldIndex + 1) * 100 + (count);
            if (worldMark >= stageMark)
            {
                ActiveStageButton(stageButton);

                // The marker is placed only on the unlocked stage that matches both the saved
                // battle world and the saved battle stage.
                if (count == SaveGameManager.instance.battleStage && currentWorld == SaveGameManager.instance.battleWorld)
                    SetCharacterPosition(stageButton);
            }
            else
                DisableStageButton(stageButton);

        }
    }
    private void ActiveStageButton(Transform stageButton)
    {
        stageButton.GetComponent<UIButton>().SetState(UIButtonColor.State.Normal, true);
        stageButton.GetComponent<BoxCollider>().enabled = true;
        stageButton.GetChild(1).gameObject.SetActive(true);
        stageButton.GetChild(1).GetComponent<UILabel>().text = (stageButton.GetSiblingIndex() + 1).ToString();
        stageButton.GetChild(1).GetComponent<UILabel>().color = Color.white;
    }
    private void DisableStageButton(Transform stageButton)
    {
        stageButton.GetComponent<UIButton>().SetState(UIButtonColor.State.Disabled, true);
        stageButton.GetComponent<BoxCollider>().enabled = false;
        stageButton.GetChild(1).gameObject.SetActive(false);
    }
    private void SetCharacterPosition(Transform stageButton)
    {
        Character.SetActive(true);
        // Parenting the marker to the button makes it follow that button, at a fixed local offset
        // and scale.
        Character.transform.parent = stageButton;
        Character.transform.localPosition = CharacterLocalposition;
        Character.transform.localScale = CharacterScale;
        // This stage's number label is hidden under the marker; ActiveStageButton turns it back on
        // when the marker moves on.
        stageButton.GetChild(1).gameObject.SetActive(false);
    }

    private void HideWorld(int worldIndex)
    {
        var missionBoard = gameObject.transform.GetChild(0).GetChild(worldIndex);
        missionBoard.gameObject.SetActive(false);
    }
}
