using System;
using UnityEngine;

/// <summary>
/// Shows each tutorial once. An unseen tutorial is marked seen in the save and stays on screen,
/// over a black background, until the panel or the background is clicked; then the caller goes on.
/// The caller hides the background with SetBlackgroundActive(false) at the end of its chain.
/// </summary>
public class TutorialUI : MonoBehaviour
{
    public static TutorialUI Instance;

    public GameObject panel;
    public UILabel textLabel;
    public GameObject blackground;
    public string sheetName = "TUTORIAL";

    private Action onFinish;

    /// <summary>
    /// Clicks arrive through NGUI's UICamera.onClick, as for the menu's UIManager.
    /// </summary>
    void Awake()
    {
        Instance = this;
        UICamera.onClick += OnCameraClick;
        panel.SetActive(false);
    }

    void OnDestroy()
    {
        UICamera.onClick -= OnCameraClick;
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// A tutorial already seen calls back at once.
    /// </summary>
    public void Display(string id, Action callback)
    {
        SaveGameManager save = SaveGameManager.instance;
        if (save.IsTutorialOpened(id))
        {
            callback();
            return;
        }

        save.SaveTutorial(id);
        save.SaveGame();
        onFinish = callback;
        textLabel.text = Language.Get(id, sheetName);
        SetBlackgroundActive(true);
        panel.SetActive(true);
    }

    public void SetBlackgroundActive(bool isActive)
    {
        blackground.SetActive(isActive);
    }

    void OnCameraClick(GameObject go)
    {
        if (onFinish == null || (go != panel && go != blackground))
        {
            return;
        }

        Action callback = onFinish;
        onFinish = null;
        panel.SetActive(false);
        AudioController.Play("click");
        callback();
    }
}
