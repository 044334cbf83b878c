/// <summary>
/// String names of the game's scenes passed to SceneManager.LoadScene, and the fade-out time in
/// seconds used when music stops before a scene change.
/// </summary>
public class SceneConfiguration
{
    public const string TITLE_SCENE = "S00 - Title";
    public const string BATTLE_SCENE = "S01 - GamePlay";
    public const string MAIN_MENU_SCENE = "S02 - MainMenu";
    public const string PRELOAD_BATTLE_SCENE = "S03 - Preload Battle";
    public const string STORY_SCENE = "S04 - Story";

    public const float STOP_MUSIC_FADEOUT = 1.0f;
}
