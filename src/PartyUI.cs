/*
 * Runs the party screen: one banner per entry of the character table, each drawn as disabled,
 * locked or available from the player's stage progress and save data, plus the party slot icons
 * and three resource counters. Clicks drive a two-state machine: in Idle a banner click slides
 * that banner open to reveal its submenu, and in CharacterSelected clicks switch banners, close
 * the open one, or run a submenu action. Unlock, recover, add and remove first change
 * SaveGameManager data, then redraw the banner and re-run CheckSubmenu so button visibility
 * follows the new data. While shown, the screen listens to HPGenerator and refreshes HP labels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using system = System;

public class PartyUI : UIScene
{
    /// <summary>
    /// Idle means no banner is open; CharacterSelected means selectedBannerId holds the open
    /// banner.
    /// </summary>
    public enum State
    {
        Idle,
        CharacterSelected,
    }

    /// <summary>
    /// Values match the child order of a banner's submenu (child 0 of each banner), so
    /// GetClickedSubmenuIndex results can be compared to these directly.
    /// </summary>
    public enum SubMenu
    {
        Status,
        AddParty,
        RemoveParty,
        Unlock,
        Recover,
    }

    public struct TutorialSet
    {
        public const string TUTORIAL_PARTY_1 = "Tutorial Party 1";
        public const string TUTORIAL_PARTY_2 = "Tutorial Party 2";
    }

    public const string DisabledBannerSpriteName = "hero-bar";
    /// <summary>
    /// Followed by a three-digit, one-based banner number, e.g. banner index 2 gives
    /// "hero-bar-003"; locked banners add a trailing "1".
    /// </summary>
    public const string BannerSpriteNamePrefix = "hero-bar-";
    public const string PartyMemberSpriteNamePrefix = "icon-hero-";


    /// <summary>
    /// Index into CharacterBanners of the open banner, or -1 when none is open; banner index i
    /// corresponds to character id i + 1.
    /// </summary>
    int selectedBannerId = -1;

    public GameObject CharacterBannerPrefab;
    /// <summary>
    /// Each banner has child 0 as the submenu (status, add, remove, unlock, recover) and child 1 as
    /// the clickable bar (sprite, name, level, HP, cost label, cost icon).
    /// </summary>
    public GameObject[] CharacterBanners;
    /// <summary>
    /// Parallel to SaveGameManager.instance.partyData: slot i shows the icon for the id stored in
    /// entry i.
    /// </summary>
    public GameObject[] PartySlots;
    public UILabel OrangeSoulAmout;
    public UILabel BlueSoulAmount;
    public UILabel PurpleSoulAmount;

    private State state;
    /// <summary>
    /// Static character table loaded on first access through CharacterData; nothing here reloads
    /// it.
    /// </summary>
    private Hashtable[] characterData;
    /// <summary>
    /// Set while a banner slide is playing so further banner clicks are ignored until the callback
    /// clears it.
    /// </summary>
    private bool isBannerAnimated = false;
    /// <summary>
    /// Transforms currently shaking, so a second Shake on the same target does nothing.
    /// </summary>
    private HashSet<Transform> animatedList = new HashSet<Transform>();

    #region Properties
    public State CurrentState { get { return state; } }
    public Hashtable[] CharacterData
    {
        get
        {
            // Lazy load; AfterBaseShow reads this property before any click handler, which lets
            // later code use the field directly.
            if (characterData == null)
            {
                characterData = SaveGameManager.instance.characterList.GetCharacterInfo();
            }

            return characterData;
        }
    }
    /// <summary>
    /// Converts the zero-based banner index to a character id, so it is 0 when no banner is open.
    /// </summary>
    public int SelectedCharacterId { get { return selectedBannerId + 1; } }
    #endregion

    /// <summary>
    /// Greyed-out banner for a character not yet reachable and not owned: the bar gets no collider,
    /// so it cannot be clicked, and all text and the cost icon are hidden.
    /// </summary>
    private void SetDisableBanner(int index)
    {
        Transform bannerTransform = CharacterBanners[index].transform.GetChild(1);

        CheckSubmenu(index);

        // Submenu child 3 is the unlock button; CheckSubmenu does not manage it, so each banner
        // setter sets it.
        CharacterBanners[index].transform.GetChild(0).GetChild(3).gameObject.SetActive(false);
        bannerTransform.GetChild(0).GetComponent<UISprite>().spriteName = DisabledBannerSpriteName;
        bannerTransform.GetComponent<BoxCollider>().enabled = false;
        bannerTransform.GetChild(1).gameObject.SetActive(false);
        bannerTransform.GetChild(2).gameObject.SetActive(false);
        bannerTransform.GetChild(3).gameObject.SetActive(false);
        bannerTransform.GetChild(4).gameObject.SetActive(false);
        bannerTransform.GetChild(5).gameObject.SetActive(false);
    }

    /// <summary>
    /// Draws an owned character; info is that character's save data, while the cost type still
    /// comes from the static table entry at the same index.
    /// </summary>
    private void SetAvailbleBanner(int index, JSONObject info)
    {
        Transform bannerTransform = CharacterBanners[index].transform.GetChild(1);
        var spriteName = BannerSpriteNamePrefix + (index + 1).ToString("000");
        var hpRecoverCost = GetRecoverCost(info);
        string moneySpriteName = string.Empty;

        CheckSubmenu(index);

        // A banner's cost currency is used both for unlocking and for HP recovery.
        moneySpriteName = GetCostSprite(CharacterData[index]);

        CharacterBanners[index].transform.GetChild(0).GetChild(3).gameObject.SetActive(false);

        bannerTransform.GetComponent<BoxCollider>().enabled = true;
        bannerTransform.GetComponent<UIButton>().normalSprite = spriteName;
        bannerTransform.GetChild(0).GetComponent<UISprite>().spriteName = spriteName;
        bannerTransform.GetChild(1).GetComponent<UILabel>().text 
            = "[b]" + Language.Get("Character" + info["character_id"].n.ToString("000"), "CHARACTER_NAME");
        bannerTransform.GetChild(2).GetComponent<UILabel>().text 
            = "[b]" + "LEVEL " + info["level"].n;
        bannerTransform.GetChild(3).GetComponent<UILabel>().text 
            = "[b]" + "HP " + (int)info["hp"].n;
        bannerTransform.GetChild(4).GetComponent<UILabel>().text 
            = "[b] " + Language.Get("RECOVER", "GENERAL") + " " + hpRecoverCost;
        bannerTransform.GetChild(5).GetComponent<UISprite>().spriteName = moneySpriteName;

        bannerTransform.GetChild(1).gameObject.SetActive(true);
        bannerTransform.GetChild(2).gameObject.SetActive(true);
        bannerTransform.GetChild(3).gameObject.SetActive(true);
        // The recover label and currency icon only show when HP is missing, matching the recover
        // button rule in CheckSubmenu.
        bannerTransform.GetChild(4).gameObject.SetActive(hpRecoverCost > 0);
        bannerTransform.GetChild(5).gameObject.SetActive(hpRecoverCost > 0);
    }

    /// <summary>
    /// Cost is one resource point per missing HP point against the boosted maximum, e.g. hp_max
    /// 120, bonus_hp 30, hp 100 gives 150 - 100 = 50; a full character costs 0.
    /// </summary>
    private int GetRecoverCost(JSONObject info)
    {
        var hpMax = (int)(info["hp_max"].n + info["bonus_hp"].n);
        var hpCurrent = (int)info["hp"].n;
        var hpRecoverCost = hpMax - hpCurrent;
        return hpRecoverCost;
    }

    /// <summary>
    /// Draws a reachable but unowned character from its table entry: name plus unlock price and
    /// currency, with level and HP hidden and the unlock button shown.
    /// </summary>
    private void SetLockedBanner(int index, Hashtable info)
    {
        Transform bannerTransform = CharacterBanners[index].transform.GetChild(1); 
        string moneySpriteName = string.Empty;
        var spriteName = BannerSpriteNamePrefix + (index + 1).ToString("000") + "1";

        CheckSubmenu(index);

        CharacterBanners[index].transform.GetChild(0).GetChild(3).gameObject.SetActive(true);
        moneySpriteName = GetCostSprite(info);
        bannerTransform.GetComponent<BoxCollider>().enabled = true;

        bannerTransform.GetComponent<UIButton>().normalSprite = spriteName;
        bannerTransform.GetChild(0).GetComponent<UISprite>().spriteName = spriteName;
        bannerTransform.GetChild(1).GetComponent<UILabel>().text
            = "[b]" + Language.Get("Character" + ((int)info["character_id"]).ToString("000"), "CHARACTER_NAME");
        bannerTransform.GetChild(4).GetComponent<UILabel>().text 
            = "[b] " + Language.Get("UNLOCK", "GENERAL") + " " + (int)info["cost_amount"];
        bannerTransform.GetChild(5).GetComponent<UISprite>().spriteName = moneySpriteName;

        bannerTransform.GetChild(1).gameObject.SetActive(true);
        bannerTransform.GetChild(2).gameObject.SetActive(false);
        bannerTransform.GetChild(3).gameObject.SetActive(false);
        bannerTransform.GetChild(4).gameObject.SetActive(true);
        bannerTransform.GetChild(5).gameObject.SetActive(true);


    }

    /// <summary>
    /// Maps the table's cost_type code to the currency icon; any other code leaves the name empty.
    /// </summary>
    private string GetCostSprite(Hashtable characterDB)
    {
        string moneySpriteName = string.Empty;
        var costType = characterDB["cost_type"].ToString();
        if (costType == "ml")
        {
            moneySpriteName = "soul001";
        }
        else if (costType == "mg")
        {
            moneySpriteName = "soul003";
        }
        else if (costType == "rg")
        {
            moneySpriteName = "soul002";
        }

        return moneySpriteName;
    }

    /// <summary>
    /// Matches against each banner's bar (child 1), the object that carries the collider; returns
    /// -1 for anything else, such as a submenu button.
    /// </summary>
    private int GetClickedBannerIndex(GameObject go)
    {
        var index = 0;
        GameObject clickPoint;
        foreach (var banner in CharacterBanners)
        {
            clickPoint = banner.transform.GetChild(1).gameObject;
            if (go == clickPoint)
            {
                return index;    
            }
            index++;

        }

        return -1;
    }

    /// <summary>
    /// Returns the clicked button's position among the open banner's submenu children, which lines
    /// up with SubMenu; needs selectedBannerId to be a valid index.
    /// </summary>
    private int GetClickedSubmenuIndex(GameObject go)
    {
        var index = 0;
        Transform submenu = CharacterBanners[selectedBannerId].transform.GetChild(0);
        // Enumerating a Transform visits inactive children too, so hidden buttons still count and
        // positions stay aligned with SubMenu.
        foreach (Transform child in submenu.transform)
        {
            if (go == child.gameObject)
            {
                return index;
            }

            index++;
        }

        return -1;
    }

    /// <summary>
    /// Slides the bar left by 113 and the submenu right by 219 to open, or back to zero to close,
    /// then invokes callback.
    /// </summary>
    IEnumerator AnimateBanner(int index, bool isTweenIn, system.Action callback)
    {
        TweenPosition tweenBanner = CharacterBanners[index].transform.GetChild(1).GetComponent<TweenPosition>();
        TweenPosition tweenSubmenu = CharacterBanners[index].transform.GetChild(0).GetComponent<TweenPosition>();

        if (isTweenIn)
        {
            tweenBanner.to = new Vector3(-113, 0, 0);
            tweenBanner.from = Vector3.zero;

            tweenSubmenu.to = new Vector3(219, 0, 0);
            tweenSubmenu.from = Vector3.zero;
        }
        else
        {
            tweenBanner.to = Vector3.zero;
            tweenBanner.from = new Vector3(-113, 0, 0);

            tweenSubmenu.to = Vector3.zero;
            tweenSubmenu.from = new Vector3(219, 0, 0);
        }

        // Restarting from the new "from" value is needed because the same tween components are
        // reused for both directions.
        tweenBanner.ResetToBeginning();
        tweenSubmenu.ResetToBeginning();

        tweenBanner.PlayForward();
        tweenSubmenu.PlayForward();

        // Only the bar's duration is awaited; the callback assumes the submenu tween is finished
        // by then.
        yield return new WaitForSeconds(tweenBanner.duration);
        callback();
    }

    /// <summary>
    /// Rebuilds the whole screen on each show: banners, slot icons, counters, and resets selection
    /// state.
    /// </summary>
    protected override void AfterBaseShow()
    {
        int index = 0;
        int selectedWorldId;
        int selectedStageId;
        int progression = 0;
        JSONObject characterInfo = null;

        MissionInfo missionInfo = new MissionInfo(SaveGameManager.instance.availableStage);
        missionInfo.FindLastWorldAndStage(out selectedWorldId, out selectedStageId);

        // Packs world and stage into one comparable number, e.g. world 2 stage 5 gives 205;
        // unlock_world 2 and unlock_stage 3 give 203, and 205 > 203 makes the character reachable.
        // The comparison is strict, so reaching exactly the unlock stage is not enough.
        progression = selectedWorldId * 100 + selectedStageId;

        foreach (var item in CharacterData)
        {
            int unlockingCondition = (int)item["unlock_world"] * 100 
                                   + (int)item["unlock_stage"];
            
            //show available /not available
            if (progression > unlockingCondition)
            {
                // show locked/discover
                SaveGameManager.instance.characterList.GetCharacterData((int)item["character_id"], out characterInfo);

                // No save data means the character is not owned yet; reachable ones get a
                // purchasable locked banner.
                if (characterInfo == null)
                {
                    SetLockedBanner(index, item);
                }
                else
                {
                    SetAvailbleBanner(index, characterInfo);
                }
            }
            else
            {
                SaveGameManager.instance.characterList.GetCharacterData((int)item["character_id"], out characterInfo);

                if (characterInfo == null)
                {
                    // Not reachable and not owned gives the unclickable disabled banner; owned
                    // characters show as available either way.
                    SetDisableBanner(index);
                }
                else
                {
                    SetAvailbleBanner(index, characterInfo);
                }
            }

            // Snaps both parts back to their closed positions, since a banner may have been left
            // open when the screen was last hidden.
            CharacterBanners[index].transform.GetChild(0).localPosition = Vector3.zero;
            CharacterBanners[index].transform.GetChild(1).localPosition = Vector3.zero;

            index++;
        }

        index = 0;
        while (index < SaveGameManager.instance.partyData.Count)
        {
            var partyId = (int)SaveGameManager.instance.partyData[index].n;
            // An id of 0 marks an empty slot, whose icon is hidden by alpha rather than by
            // deactivating the object.
            if (partyId > 0)
            {
                PartySlots[index].transform.GetChild(1).GetComponent<UISprite>().spriteName = PartyMemberSpriteNamePrefix + partyId.ToString("000");
            } 
            else
            {
                PartySlots[index].transform.GetChild(1).GetComponent<UISprite>().alpha = 0;
            }
            index++;
        }


        UpdateResourceUI();
        // Party slots are not clickable on this screen; party changes go through the banner
        // submenus.
        EnableAllSlotsCollider(false);
        state = State.Idle;
        selectedBannerId = -1;
        isBannerAnimated = false;

        // Unsubscribed in AfterBaseHide, or in OnDestroy when a scene change takes the screen away
        // without a hide. Each show must be matched by a hide, or RefreshBannerHP gets added more than once.
        HPGenerator.instance.GeneratedNotify += RefreshBannerHP;
        // OnTutorialFinish turns the tutorial backdrop off once the player closes it.
        TutorialUI.Instance.Display(TutorialSet.TUTORIAL_PARTY_1, OnTutorialFinish);
    }

    void OnTutorialFinish()
    {
        TutorialUI.Instance.SetBlackgroundActive(false);
    }

    protected override void AfterBaseHide()
    {
        HPGenerator.instance.GeneratedNotify -= RefreshBannerHP;
    }

    void OnDestroy()
    {
        HPGenerator.instance.GeneratedNotify -= RefreshBannerHP;
    }

    /////////////////////////////////////////////////////
    //
    //		State Handlers
    //
    /////////////////////////////////////////////////////
    #region State Handlers	
    public override void Initial()
    {
        state = State.Idle;
    }

    public override void Show(system.Action callback)
    {
        // The caller's callback is not used; base.Show receives AfterBaseShow instead.
        base.Show(AfterBaseShow);
    }

    public override void Hide(system.Action callback)
    {
        // The caller's callback runs right after base.Hide returns, not after AfterBaseHide.
        base.Hide(AfterBaseHide);
        callback();
    }

    /// <summary>
    /// Clicks are only acted on through the banner bars and, when a banner is open, its submenu
    /// buttons.
    /// </summary>
    public override void OnClick(GameObject go)
    {
        switch (state)
        {
            case State.Idle:
                {
                    var bannerIndex = GetClickedBannerIndex(go);

                    if (bannerIndex != -1 && !isBannerAnimated)
                    {
                        isBannerAnimated = true;
                        // Refreshes button visibility before the submenu slides into view.
                        CheckSubmenu(bannerIndex);
                        StartCoroutine(
                            AnimateBanner(
                                bannerIndex
                            ,   true
                            ,   () =>
                            {
                            isBannerAnimated = false;
                            state = State.CharacterSelected;
                            selectedBannerId = bannerIndex;

                            // Banner index 0 (character id 1) shows the second party tutorial the
                            // first time it is opened.
                            if (selectedBannerId == 0)
                            {
                                TutorialUI.Instance.Display(TutorialSet.TUTORIAL_PARTY_2, OnTutorialFinish);
                            }
                            }));
                    }
                }
                break;

            case State.CharacterSelected:
                {
                    var bannerIndex = GetClickedBannerIndex(go);
                    var subMenuIndex = GetClickedSubmenuIndex(go);

                    if (bannerIndex != -1 && !isBannerAnimated)
                    {
                        // Switching banners chains two slides: close the open one, then open the
                        // clicked one; state stays CharacterSelected throughout.
                        if (bannerIndex != selectedBannerId)
                        {
                            isBannerAnimated = true;
                            CheckSubmenu(bannerIndex);
                            StartCoroutine(
                                AnimateBanner
                                (       
                                    selectedBannerId
                                ,   false 
                                ,   () =>
                                    {
                                        StartCoroutine(
                                            AnimateBanner
                                            (
                                                bannerIndex
                                            ,   true
                                            ,   () =>
                                                {
                                                        isBannerAnimated = false;
                                                        selectedBannerId = bannerIndex;
                                                }));
                                    }));
                        }
                        else if (bannerIndex == selectedBannerId)
                        {
                            // Clicking the open banner again closes it and returns to Idle.
                            isBannerAnimated = true;
                            StartCoroutine(
                                AnimateBanner
                                (
                                        selectedBannerId
                                    ,   false
                                    , () =>
                                        {
                                            isBannerAnimated = false;
                                            state = State.Idle;
                                            selectedBannerId = -1;
                                        }));
                        }

                    }
                    else if(subMenuIndex != -1)
                    {
                        switch (subMenuIndex)
                        {
                            case (int)SubMenu.Status:
                                OpenStatus();
                                break;

                            case (int)SubMenu.AddParty:
                                AddToParty();
                                break;

                            case (int)SubMenu.RemoveParty:
                                RemoveFromParty();
                                break;

                            case (int)SubMenu.Unlock:
                                UnlockCharacter();
                                break;

                            case (int)SubMenu.Recover:
                                RecoverCharacter();
                                break;
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Restores the open character to full HP if the matching resource covers the missing HP;
    /// otherwise shakes the recover button.
    /// </summary>
    private void RecoverCharacter()
    {
        var characterManager = SaveGameManager.instance.characterList;
        var characterId = selectedBannerId + 1;
        JSONObject selctedCharacterInfo;
        characterManager.GetCharacterData(characterId, out selctedCharacterInfo);

        var costType = characterData[selectedBannerId]["cost_type"].ToString();
        var hpRecoverCost = GetRecoverCost(selctedCharacterInfo);
        bool isEnough = false;

        // "mg" spends magic, "ml" melee and "rg" range resources; any other code leaves isEnough
        // false and falls through to the shake.
        switch (costType)
        {
            case "mg":
                {
                    if (SaveGameManager.instance.magicResource.Value >= hpRecoverCost)
                    {
                        SaveGameManager.instance.magicResource.Value -= hpRecoverCost;
                        isEnough = true;
                    }
                }
                break;

            case "ml":
                {
                    if (SaveGameManager.instance.meleeResource.Value >= hpRecoverCost)
                    {
                        SaveGameManager.instance.meleeResource.Value -= hpRecoverCost;
                        isEnough = true;
                    }
                }
                break;

            case "rg":
                {
                    if (SaveGameManager.instance.rangeResource.Value >= hpRecoverCost)
                    {
                        SaveGameManager.instance.rangeResource.Value -= hpRecoverCost;
                        isEnough = true;
                    }
                }
                break;
        }

        if (isEnough)
        {
            AudioController.Stop("click");
            AudioController.Play("heal");
            // Sets HP to the same boosted maximum GetRecoverCost measured against, so the redrawn
            // banner shows a cost of 0 and CheckSubmenu hides the recover button.
            selctedCharacterInfo["hp"].n = selctedCharacterInfo["hp_max"].n + selctedCharacterInfo["bonus_hp"].n;
            SetAvailbleBanner(selectedBannerId, selctedCharacterInfo);
            UpdateResourceUI();
        }
        else
        {
            StartCoroutine(Shake(CharacterBanners[selectedBannerId].transform.GetChild(0).GetChild(4)));
        }
    }

    /// <summary>
    /// Spends the table's cost_amount in the banner's currency to unlock the character, then
    /// redraws it as an available banner.
    /// </summary>
    private void UnlockCharacter()
    {
        var costType = characterData[selectedBannerId]["cost_type"].ToString();
        var cost = (int)characterData[selectedBannerId]["cost_amount"];
        var characterId = selectedBannerId + 1;
        bool isEnough = false;
        CharacterManager characterManager = SaveGameManager.instance.characterList;
        JSONObject selctedCharacterInfo;

        switch (costType)
        {
            case "mg":
                {
                    if (SaveGameManager.instance.magicResource.Value >= cost)
                    {
                        SaveGameManager.instance.magicResource.Value -= cost;
                        isEnough = true;
                    }
                }
                break;

            case "ml":
                {
                    if (SaveGameManager.instance.meleeResource.Value >= cost)
                    {
                        SaveGameManager.instance.meleeResource.Value -= cost;
                        isEnough = true;
                    }
                }
                break;

            case "rg":
                {
                    if (SaveGameManager.instance.rangeResource.Value >= cost)
                    {
                        SaveGameManager.instance.rangeResource.Value -= cost;
                        isEnough = true;
                    }
                }
                break;
        }

        if (isEnough)
        {
            characterManager.UnlockNewCharacter(characterId);
            characterManager.GetCharacterData(characterId, out selctedCharacterInfo);
            // SetAvailbleBanner hides the unlock button and re-runs CheckSubmenu, so status and
            // add/remove appear for the newly owned character.
            SetAvailbleBanner(selectedBannerId, selctedCharacterInfo);
            UpdateResourceUI();
        }
        else
        {
            // Submenu child 3 is the unlock button.
            StartCoroutine(Shake(CharacterBanners[selectedBannerId].transform.GetChild(0).GetChild(3)));
        }

    }

    /// <summary>
    /// Shakes a button as a "not enough resources" cue with an error sound.
    /// </summary>
    private IEnumerator Shake(Transform target)
    {
        if (animatedList.Add(target))
        {
            AudioController.Stop("click");
            AudioController.Play("W_click");

            // Saved world position is restored after the shake so repeated shakes do not leave the
            // button displaced.
            Vector3 lastPosition = target.position;
            var shakeTarget = target.gameObject;

            iTween.ShakePosition(shakeTarget,iTween.Hash(
                        "x"     ,   -0.05f
                    ,   "y"     ,   0.05f
                    ,   "time"  ,   0.1f));

            // Waits slightly longer than the 0.1 s shake so the iTween has ended before the
            // position is reset.
            yield return new WaitForSeconds(0.11f);

            target.position = lastPosition;
            animatedList.Remove(target);
        }
    }

    /// <summary>
    /// CheckSubmenu only shows the remove button when the character is in the party and is not its
    /// only member, so a slot is found here and the party never becomes empty from this screen.
    /// </summary>
    private void RemoveFromParty()
    {
        int slotIndex = GetPartySlot(selectedBannerId + 1);
        PartySlots[slotIndex].transform.GetChild(1).GetComponent<UISprite>().alpha = 0;
        // Writing 0 frees the slot for GetEmptySlot and HasEmptySlot.
        SaveGameManager.instance.partyData[slotIndex].n = 0;
        CheckSubmenu(selectedBannerId);
    }

    /// <summary>
    /// CheckSubmenu only shows the add button when an empty slot exists, so GetEmptySlot finds one
    /// here.
    /// </summary>
    private void AddToParty()
    {
        int slotIndex = GetEmptySlot();
        var characterId = selectedBannerId + 1;
        PartySlots[slotIndex].transform.GetChild(1).GetComponent<UISprite>().spriteName = PartyMemberSpriteNamePrefix + characterId.ToString("000");
        PartySlots[slotIndex].transform.GetChild(1).GetComponent<UISprite>().alpha = 1;
        SaveGameManager.instance.partyData[slotIndex].n = characterId;
        CheckSubmenu(selectedBannerId);
    }

    /// <summary>
    /// Sets submenu visibility for one banner from save data: status and recover need an owned
    /// character, recover also needs missing HP, and add/remove follow party membership.
    /// </summary>
    private void CheckSubmenu(int index)
    {
        Transform submenuButtons = CharacterBanners[index].transform.GetChild(0);
        Transform status = submenuButtons.GetChild(0);
        Transform add = submenuButtons.GetChild(1);
        Transform remove = submenuButtons.GetChild(2);
        Transform unlock = submenuButtons.GetChild(3);
        Transform recover = submenuButtons.GetChild(4);
        JSONObject selctedCharacterInfo;
        SaveGameManager.instance.characterList.GetCharacterData(index + 1, out selctedCharacterInfo);

        if (selctedCharacterInfo != null)
        {
            CharacterManager characterManager = SaveGameManager.instance.characterList;
            JSONObject selctedRechargeInfo;
            characterManager.GetCharacterData(index + 1, out selctedRechargeInfo);
            status.gameObject.SetActive(true);
            recover.gameObject.SetActive(GetRecoverCost(selctedRechargeInfo) > 0);
        }
        else
        {
            status.gameObject.SetActive(false);
            recover.gameObject.SetActive(false);
        }

        if (selctedCharacterInfo != null)
        {
            // A member can be removed unless it is the only one; a non-member can be added only if
            // a slot is free; with a full party neither button shows.
            if (IsInParty(index + 1))
            {
                add.gameObject.SetActive(false);
                remove.gameObject.SetActive(!HasOneMember());
            }
            else if (HasEmptySlot())
            {
                add.gameObject.SetActive(true);
                remove.gameObject.SetActive(false);
            }
            else
            {
                add.gameObject.SetActive(false);
                remove.gameObject.SetActive(false);
            }
        }
        else
        {
            add.gameObject.SetActive(false);
            remove.gameObject.SetActive(false);
        }
        // Re-lays out the grid so hidden buttons leave no gaps.
        CharacterBanners[index].transform.GetChild(0).GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// HPGenerator callback while the screen is shown; redraws every owned character's banner so HP
    /// and recover cost stay current.
    /// </summary>
    private void RefreshBannerHP()
    {
        JSONObject characterInfo;
        int characterId;
        CharacterManager characterManager = SaveGameManager.instance.characterList;

        foreach (var item in CharacterData)
        {
            characterId = (int)item["character_id"];
            characterManager.GetCharacterData(characterId, out characterInfo);

            if (characterInfo != null)
            {
                // Assumes character ids run from 1 in table order, so id minus one is the banner
                // index.
                SetAvailbleBanner(characterId - 1, characterInfo);
            }
        }
    }

    private void EnableAllSlotsCollider(bool isActive)
    {
        foreach (GameObject partySlot in PartySlots)
        {
            partySlot.GetComponent<BoxCollider>().enabled = isActive;
        }
    }

    /// <summary>
    /// First slot whose stored id equals characterId, or -1 if none holds it.
    /// </summary>
    private int GetPartySlot(int characterId)
    {
        int index = 0;
        while(index < SaveGameManager.instance.partyData.Count)
        {
            var partyId = (int)SaveGameManager.instance.partyData[index].n;
            if (partyId == characterId)
            {
                return index;
            }

            index++;
        }

        return -1;
    }

    /// <summary>
    /// First slot holding 0, or -1 when the party is full.
    /// </summary>
    private int GetEmptySlot()
    {
        int index = 0;
        while(index < SaveGameManager.instance.partyData.Count)
        {
            var partyId = (int)SaveGameManager.instance.partyData[index].n;
            if (partyId == 0)
            {
                return index;
            }

            index++;
        }

        return -1;
    }

    private bool HasEmptySlot()
    {
        int index = 0;
        while(index < SaveGameManager.instance.partyData.Count)
        {
            var partyId = (int)SaveGameManager.instance.partyData[index].n;
            if (partyId == 0)
            {
                return true;
            }

            index++;
        }

        return false;
    }

    /// <summary>
    /// Counts slots with a positive id; true only when exactly one is filled.
    /// </summary>
    private bool HasOneMember()
    {
        int numMember = 0;
        int index = 0;
        while (index < SaveGameManager.instance.partyData.Count)
        {
            var partyId = (int)SaveGameManager.instance.partyData[index].n;
            if (partyId > 0)
            {
                numMember++;
            }

            index++;
        }

        return numMember == 1;
    }

    private bool IsInParty(int characterId)
    {
        int index = 0;
        while(index < SaveGameManager.instance.partyData.Count)
        {
            var partyId = (int)SaveGameManager.instance.partyData[index].n;
            if (partyId == characterId)
            {
                return true;
            }

            index++;
        }

        return false;
    }

    private void UpdateResourceUI()
    {
        // Range resource feeds the orange counter, melee the blue and magic the purple.
        OrangeSoulAmout.text = SaveGameManager.instance.rangeResource.Value.ToString();
        BlueSoulAmount.text = SaveGameManager.instance.meleeResource.Value.ToString();
        PurpleSoulAmount.text = SaveGameManager.instance.magicResource.Value.ToString();
    }

    /// <summary>
    /// Leaves selectedBannerId as it is, since StatusUI reads SelectedCharacterId to pick the
    /// character to show.
    /// </summary>
    private void OpenStatus()
    {
        Hide(delegate ()
        {
            UIManager.Instance.ChangeState(UIManager.State.StatusUI);
        });
    }
    #endregion
}
