/*
 * Runs the options screen. On show it copies the saved music and sound flags into the toggles, and
 * the toggle and button handlers write changes back through SaveGameManager. The reset-tutorial
 * button and the debug tools start hidden. The debug handlers set all three resource values to one
 * large constant, or add one of each item id in an ItemIndex range to the bag. Resetting the story
 * clears story progress and loads the title scene.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class OptionUI : UIScene
{
    public UIToggle MusicToggle;
    public UIToggle SoundToggle;
    public GameObject ResetTutorialButton;
    public GameObject DebugTools;

    public override void Initial()
    {
        ResetTutorialButton.gameObject.SetActive(false);
        DebugTools.gameObject.SetActive(false);
    }

    protected override void AfterBaseHide()
    {
    }

    protected override void AfterBaseShow()
    {
        MusicToggle.value = SaveGameManager.instance.isMusicOn;
        SoundToggle.value = SaveGameManager.instance.isSoundOn;
    }

    public override void Show(Action callback)
    {
        base.Show(AfterBaseShow);
    }

    public override void Hide(Action callback)
    {
        base.Hide(AfterBaseHide);
        callback();
    }

    public void BGMButton_Clicked(bool isEnable)
    {
        // Starts the shop track when music is switched on and that track is not already playing,
        // then saves the flag.
        if (isEnable && AudioController.IsPlaying("bgm_shop") == false)
        {
            AudioController.PlayMusic("bgm_shop");
        }
        SaveGameManager.instance.ActivateMusic(isEnable);
    }

    public void SoundButton_Clicked(bool isEnable)
    {
        SaveGameManager.instance.ActivateSound(isEnable);
    }

    public void ResetTutorialButton_Clicked()
    {
        SaveGameManager.instance.ResetTutorial();
    }
    private const int UNLIMIT_SOUL = 9999999;
    public void Add9999KSoulButton_Clicked()
    {
        SaveGameManager.instance.meleeResource.Value = UNLIMIT_SOUL;
        SaveGameManager.instance.rangeResource.Value = UNLIMIT_SOUL;
        SaveGameManager.instance.magicResource.Value = UNLIMIT_SOUL;
        Debug.Log("Unlock 9999K soul");
    }
    public void AddAllItemButton_Clicked()
    {
        const int AMOUNT = 1;
        var bag = SaveGameManager.instance.bag;
        // Walks the integer values from MELEE_SOUL to BONUS_POINT_X2 inclusive and adds one of
        // each id per click.
        for (int i = (int)ItemIndex.MELEE_SOUL; i <= (int)ItemIndex.BONUS_POINT_X2; i++)
        {
            bag.Modify(i, AMOUNT);
        }
        Debug.Log("Unlock All item");
    }

    public void ResetStory_Clicked()
    {
        SaveGameManager.instance.storyManager.Reset();
        SceneManager.LoadScene("S00 - Title");
    }
}
