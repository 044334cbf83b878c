using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The story scene. The caller sets the story and the scene to load after it, then loads this
/// scene. Each click shows the next page; after the last one the story is marked read, the game
/// saved and the finish scene loaded. With no story set (the menu's story button) the stories
/// already read are played again.
/// </summary>
public class StoryManager : MonoBehaviour
{
    /// <summary>
    /// Handed on to the finish scene; BattleManager reads "skipToWave" from it and clears it.
    /// </summary>
    public static JSONObject CallbackParam;

    static Hashtable story;
    static string finishScene = SceneConfiguration.MAIN_MENU_SCENE;

    public UILabel titleLabel;
    public UILabel textLabel;

    List<string> titles = new List<string>();
    List<string> pages = new List<string>();
    int page;

    public static void SetStory(Hashtable storyData)
    {
        story = storyData;
    }

    public static void SetOnFinishScene(string sceneName)
    {
        finishScene = sceneName;
    }

    void Start()
    {
        StoryDataManager storyDataManager = SaveGameManager.instance.storyManager;
        if (story != null)
        {
            AddPages(story);
        }
        else
        {
            for (int i = 0; i < storyDataManager.RawData.Count; i++)
            {
                AddPages(storyDataManager.GetStory(storyDataManager.RawData[i].str));
            }
        }
        if (pages.Count == 0)
        {
            AddPages(new Hashtable());
        }
        page = 0;
        ShowPage();
    }

    void AddPages(Hashtable row)
    {
        if (row == null)
        {
            return;
        }
        string title = row["title"] as string ?? string.Empty;
        string text = row["text"] as string ?? string.Empty;
        foreach (string line in text.Split('|'))
        {
            titles.Add(title);
            pages.Add(line);
        }
    }

    void ShowPage()
    {
        titleLabel.text = titles[page];
        textLabel.text = pages[page];
    }

    void OnClick()
    {
        // Clicks after the last page (while the next scene loads) are ignored.
        if (page >= pages.Count)
        {
            return;
        }
        page++;
        if (page < pages.Count)
        {
            ShowPage();
        }
        else
        {
            Finish();
        }
    }

    void Finish()
    {
        if (story != null)
        {
            SaveGameManager.instance.storyManager.MarkRead((string)story["story_id"]);
            SaveGameManager.instance.SaveGame();
        }
        string scene = finishScene;
        story = null;
        finishScene = SceneConfiguration.MAIN_MENU_SCENE;
        SceneManager.LoadScene(scene);
    }
}
