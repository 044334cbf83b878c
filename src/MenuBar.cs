/*
 * Runs the main menu bar. Initial chooses whether the party tab or the map tab starts selected.
 * OnClick sends a clicked object either to a UIManager state or to the story scene. UpdateButton
 * shows either the toggle group or a single go-to-party button, depending on the state being
 * shown. Each state change asks UIManager to hide the current scene and switches state only in
 * that call's completion callback.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuBar : MonoBehaviour 
{
    public GameObject ToggleGroup;
    public UIToggle PartyButton;
    public UIToggle MapButton;
    public UIToggle OptionButton;
    public UIToggle StoryButton;
    public GameObject GoToPartyButton;

	public void Initial()
    {
        ToggleGroup.SetActive(false);
        // Until the "Tutorial Party 1" tutorial has been opened, the party tab starts selected;
        // after that, the map tab does.
        if (SaveGameManager.instance.IsTutorialOpened("Tutorial Party 1") == false)
        {
            PartyButton.startsActive = true;
            MapButton.startsActive = false;
        }
        else
        {
            PartyButton.startsActive = false;
            MapButton.startsActive = true;
        }

        ToggleGroup.SetActive(true);
    }

	public void OnClick(GameObject go)
    {
        // The go-to-party button, shown in place of the toggles during the status view, leads to
        // the same party state as the party tab.
        if (go == PartyButton.gameObject || 
            go == GoToPartyButton.gameObject)
        {
            UIManager.Instance.HideCurrentScene(()=>
            {
                UIManager.Instance.ChangeState(UIManager.State.PartyUI);
            });
           
        }
        else if (go == MapButton.gameObject)
        {
            UIManager.Instance.HideCurrentScene(() =>
            {
                UIManager.Instance.ChangeState(UIManager.State.MissionUI);
            });
        }
        else if (go == OptionButton.gameObject)
        {
            UIManager.Instance.HideCurrentScene(() =>
            {
                UIManager.Instance.ChangeState(UIManager.State.OptionUI);
            });
        }
        else if (go == StoryButton.gameObject)
        {
            // Passes the main menu scene name to StoryManager before the story scene is loaded.
            StoryManager.SetOnFinishScene("S02 - MainMenu");
            SceneManager.LoadScene("S04 - Story");
        }
    }
    public void UpdateButton(UIManager.State state)
    {
        // Any state not listed here leaves both the toggle group and the go-to-party button as
        // they were.
        switch (state)
        {
            case UIManager.State.StatusUI:
                {
                    ToggleGroup.SetActive(false);
                    GoToPartyButton.SetActive(true);
                    break;
                }
            case UIManager.State.PartyUI:
            case UIManager.State.MissionUI:
            case UIManager.State.OptionUI:
                {
                    ToggleGroup.SetActive(true);
                    GoToPartyButton.SetActive(false);
                    break;
                }
        }
    }
}
