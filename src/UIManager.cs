/*
 * Runs the main menu as a single UIManager that switches among four UIScene panels (party, status,
 * mission, option) plus a shared menu bar. After Start initializes the scenes, a coroutine waits
 * for saved data. It then picks the first panel, and clears isLoad, which holds back all NGUI
 * clicks until then. Clicks go to the current panel and the menu bar. State is written by the
 * panels' own Show and Hide through CurrentState. Leaving for battle fades the indicator grid out.
 * It then loads either the pre-battle story or the preload battle scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UIManager : MonoBehaviour
{
    public const string ClickSoundName = "click";
    public const string ClickErrorSoundName = "W_click";
    public const string BgmName = "bgm_shop";

    public enum State
    {
        None,
        PartyUI,
        StatusUI,
        MissionUI,
        OptionUI
    }
    public static UIManager Instance;

    public MenuBar MenuBar;
    public PartyUI PartyScene;
    public StatusUI StatusScene;
    public MissionUI MissionScene;
    public OptionUI OptionScene;
    public TweenColor FadeBlack;
    public IndicatorRenderer FadingIndicatorRenderer;

    State state;
    bool isLoad;

#region Properties
    public State CurrentState
    {
        get
        {
            return state;
        }
        set
        {
            state = value;
        }
    }
#endregion Properties

#region Unity Callback
    void Awake()
    {
        // A second instance returns without subscribing or registering, so only the first handles
        // clicks.
        if (Instance != null)
            return;

        UICamera.onClick += OnClick;
        Instance = this;
        isLoad = true;
    }

    void Start()
    {
        PartyScene.Initial();
        StatusScene.Initial();
        MissionScene.Initial();
        OptionScene.Initial();

        // Scene Initial calls run before the saved-data wait, so panels exist before
        // LoadFirstScene shows one.
        StartCoroutine(WaitForSavedData());
    }

    void OnDestroy()
    {
        UICamera.onClick -= OnClick;
        // Only the registered instance clears the static and unloads assets, so destroying a
        // duplicate leaves the live instance alone.
        if (Instance == this)
        {
            Instance = null;
            Resources.UnloadUnusedAssets();
        }
    }
#endregion Unity Callback

    IEnumerator WaitForSavedData()
    {
        var db = DBManager.instance;
        var save = SaveGameManager.instance;
        if (!db.readyToUse)
        {
            DBManager.instance.connectDB();
        }
        
        // Polls once per frame until SaveGameManager reports it is ready. Without this,
        // LoadFirstScene would read tutorial flags too early.
        while (!save.readyToUse)
        {
            yield return new WaitForEndOfFrame();
        }

        LoadFirstScene();

    }

    void OnFadeInFinish()
    {

    }

    void LoadFirstScene()
    {
        this.MenuBar.Initial();
        AudioController.PlayMusic(BgmName);
        SaveGameManager.instance.RefreshAudioSettings();

        //Display tutorial
        if (!SaveGameManager.instance.IsTutorialOpened("Tutorial Party 1"))
        {
            // Until the first party tutorial has been opened, the menu starts on the party panel
            // instead of missions.
            UIManager.Instance.ChangeState(UIManager.State.PartyUI);
        }
        else 
        {
            UIManager.Instance.ChangeState(UIManager.State.MissionUI);
        }

        isLoad = false;
    }

#region Public Method
    public void OnClick()
    {

    }

    public void OnClick(GameObject go)
    {
        // This drops clicks during first load and after a battle transition has begun.
        if (isLoad == true)
            return;

        switch (state)
        {
            case State.PartyUI:
                PartyScene.OnClick(go);
                break;
            case State.StatusUI:
                StatusScene.OnClick(go);
                break;
            case State.MissionUI:
                MissionScene.OnClick(go);
                break;
            case State.OptionUI:
                OptionScene.OnClick(go);
                break;
        }
        // The menu bar sees every click, whatever the current panel.
        MenuBar.OnClick(go);

        //Sound
        if (go != this.gameObject)
        {
            AudioController.Play(UIManager.ClickSoundName);
        }
    }

    public void ChangeState(State newState)
    {
        // The state is unchanged, so nothing happens. The previous panel is not hidden here;
        // callers use HideCurrentScene first, whose base Hide resets the state to None so the same
        // panel can be shown again.
        if (newState == state)
        {
            return;
        }

        switch (newState)
        {
            case State.PartyUI:
                PartyScene.Show(null);
                break;
            case State.StatusUI:
                StatusScene.Show(null);
                break;
            case State.MissionUI:
                MissionScene.Show(null);
                break;
            case State.OptionUI:
                OptionScene.Show(null);
                break;
        }
        // The menu bar is updated with the requested state even if no case above matched.
        MenuBar.UpdateButton(newState);
    }

    public void HideCurrentScene(System.Action callback)
    {
        switch (state)
        {
            case State.PartyUI:
                PartyScene.Hide(callback);
                break;
            case State.StatusUI:
                StatusScene.Hide(callback);
                break;
            case State.MissionUI:
                MissionScene.Hide(callback);
                break;
            case State.OptionUI:
                OptionScene.Hide(callback);
                break;
        }
    }

    [System.Obsolete]
    public IEnumerator LoadBattleScene()
    {
        isLoad = true;
        // Swaps the tween's from and to colors so it plays the other way, which flips direction on
        // each call.
        Color temp = FadeBlack.from;
        FadeBlack.from = FadeBlack.to;
        FadeBlack.to = temp;
        FadeBlack.ResetToBeginning();

        FadeBlack.gameObject.SetActive(true);
        FadeBlack.PlayForward();
        AudioController.StopMusic(SceneConfiguration.STOP_MUSIC_FADEOUT);
        // Waits 1.5 times the fade duration before loading.
        yield return new WaitForSeconds(FadeBlack.duration * 1.5f);

        if (!ContainBeforeBattleStory())
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(SceneConfiguration.PRELOAD_BATTLE_SCENE);
        }
    }


    public IEnumerator LoadBattleSceneWithNewFading()
    {
        isLoad = true;
        // The scene change happens in OnFadeOutFinish once the indicator's wait ends; this
        // coroutine returns after one frame.
        FadingIndicatorRenderer.PlayFadeOut(OnFadeOutFinish);
        yield return null;
    }

#endregion Public Method





#region Private Method

    bool ContainBeforeBattleStory()
    {
        bool result = false;
        StoryDataManager storyDataManager = SaveGameManager.instance.storyManager;
        // The story id is the BeforeStartBattle prefix, the story id for the current battle's
        // world and stage, then "00".
        string storyId = StoryDataManager.BeforeStartBattle + storyDataManager.GetStoryIdByMissionId(SaveGameManager.instance.battleWorld, SaveGameManager.instance.battleStage) + "00";
        var storyData = storyDataManager.GetStory(storyId);
        if (storyData != null && !storyDataManager.IsRead(storyId))
        {
            result = true;
            StoryManager.CallbackParam = null;
            StoryManager.SetStory(storyData);
            // Sets the story to continue into the preload battle scene. A true result tells the
            // caller not to load that scene itself.
            StoryManager.SetOnFinishScene(SceneConfiguration.PRELOAD_BATTLE_SCENE);
            UnityEngine.SceneManagement.SceneManager.LoadScene(SceneConfiguration.STORY_SCENE);
        }

        return result;
    }

    void OnFadeOutFinish()
    {
        if (!ContainBeforeBattleStory())
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(SceneConfiguration.PRELOAD_BATTLE_SCENE);
        }
    }
#endregion Private Method
}
