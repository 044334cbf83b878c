using System.Collections;

/// <summary>
/// The stories of db_story and the list of the ids already read (a JSON array of strings, saved
/// by SaveGameManager as "readStoryList").
/// A story id is a prefix, the mission part (GetStoryIdByMissionId: world and stage, two digits
/// each), the wave (two digits, for the wave and game-over stories) and "00", e.g. "BSB010100" is
/// played before mission 1-1 and "AEW01010100" after its first wave.
/// </summary>
public class StoryDataManager
{
    public const string BeforeStartBattle = "BSB";
    public const string AfterEndWave = "AEW";
    public const string AfterEndBattle = "AEB";
    public const string AfterGameOver = "AGO";

    /// <summary>
    /// Game over at the final boss's wave (wave 1 of mission 4-4).
    /// </summary>
    public const string FinalBossGameOverStoryId = AfterGameOver + "0404" + "01" + "00";

    const string queryStory = "SELECT story_id, title, text FROM db_story WHERE story_id=? LIMIT 1";
    static readonly string[] storyFields = { "story_id", "title", "text" };

    private JSONObject rawData;

    public StoryDataManager(JSONObject input)
    {
        rawData = input;
    }

    public JSONObject RawData
    {
        get { return rawData; }
    }

    public string GetStoryIdByMissionId(int world, int stage)
    {
        return world.ToString("00") + stage.ToString("00");
    }

    /// <summary>
    /// The story's row (story_id, title, text with its pages separated by '|'), null if none.
    /// </summary>
    public Hashtable GetStory(string storyId)
    {
        ArrayList binding = new ArrayList();
        binding.Add(storyId);
        Hashtable[] rows = DBManager.instance.fetchAll(queryStory, binding, storyFields);
        return rows != null && rows.Length > 0 ? rows[0] : null;
    }

    public bool IsRead(string storyId)
    {
        for (int i = 0; i < rawData.Count; i++)
        {
            if (rawData[i].str == storyId)
            {
                return true;
            }
        }
        return false;
    }

    public void MarkRead(string storyId)
    {
        if (!IsRead(storyId))
        {
            rawData.Add(storyId);
        }
    }

    /// <summary>
    /// Every story becomes unread again, and the saved list with it.
    /// </summary>
    public void Reset()
    {
        rawData.Clear();
        SaveGameManager.instance.SaveGame();
    }
}
