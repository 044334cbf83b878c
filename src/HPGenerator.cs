using System;
using UnityEngine;

/// <summary>
/// Out of battle, every owned hero regains periodRecoverRate of its full hp (hp_max + bonus_hp)
/// per periodInSeconds, capped at that full hp. Periods that passed while the game was closed,
/// in the background or in battle count from SaveGameManager.hpGeneratateTimestamp (GameOverManager
/// sets it when a battle scene ends). Each generation saves the game and raises GeneratedNotify;
/// the game is also saved when the application quits or goes to the background.
/// Lives on its own object in the title scene and is kept across scenes.
/// </summary>
public class HPGenerator : MonoBehaviour
{
    public static HPGenerator instance;

    public float periodInSeconds = 60f;
    public float periodRecoverRate = 0.05f;

    public event Action GeneratedNotify;

    // Seconds of the current period played in this session.
    float elapsed;
    // The periods since the timestamp have still to be added.
    bool catchUp = true;

    void Awake()
    {
        if (instance != null)
        {
            DestroyImmediate(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        instance = this;
    }

    void Update()
    {
        SaveGameManager save = SaveGameManager.instance;
        if (save == null || !save.readyToUse)
        {
            return;
        }
        // No regeneration in battle; the time after it counts from the timestamp set on leaving.
        if (BattleManager.instance != null)
        {
            catchUp = true;
            return;
        }

        int periods;
        if (catchUp)
        {
            catchUp = false;
            double seconds = (DateTime.Now - save.hpGeneratateTimestamp).TotalSeconds;
            periods = (int)(seconds / periodInSeconds);
            save.hpGeneratateTimestamp = save.hpGeneratateTimestamp.AddSeconds(periods * (double)periodInSeconds);
            elapsed = (float)(seconds - periods * (double)periodInSeconds);
        }
        else
        {
            elapsed += Time.deltaTime;
            periods = (int)(elapsed / periodInSeconds);
            if (periods > 0)
            {
                elapsed -= periods * periodInSeconds;
                save.hpGeneratateTimestamp = DateTime.Now.AddSeconds(-elapsed);
            }
        }
        Generate(periods);
    }

    void Generate(int periods)
    {
        if (periods <= 0)
        {
            return;
        }
        JSONObject heroes = SaveGameManager.instance.characterList.data;
        for (int i = 0; i < heroes.Count; i++)
        {
            JSONObject hero = heroes[i];
            float full = hero["hp_max"].n + hero["bonus_hp"].n;
            if (hero["hp"].n < full)
            {
                hero["hp"].n = Mathf.Min(full, hero["hp"].n + full * periodRecoverRate * periods);
            }
        }
        SaveGameManager.instance.SaveGame();
        if (GeneratedNotify != null)
        {
            GeneratedNotify();
        }
    }

    /// <summary>
    /// Frames stop in the background; the game is saved, and the time away is added from the
    /// timestamp on return.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            Save();
        }
        else
        {
            catchUp = true;
        }
    }

    void OnApplicationQuit()
    {
        Save();
    }

    void Save()
    {
        SaveGameManager save = SaveGameManager.instance;
        if (save != null && save.readyToUse)
        {
            save.SaveGame();
        }
    }
}
