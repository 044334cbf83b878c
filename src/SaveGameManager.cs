using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Core classes for playing RPG Game
public class SaveGameManager : MonoBehaviour
{
    public static SaveGameManager instance;

    public IntObf playerStage = new IntObf(0);
    public IntObf playerMission = new IntObf(0);
    public IntObf meleeResource = new IntObf(0);
    public IntObf rangeResource = new IntObf(0);
    public IntObf magicResource = new IntObf(0);

    public int mp;
    public JSONObject partyData;
    public JSONObject availableStage;
    public JSONObject tutorialCheckList;

    public System.DateTime hpGeneratateTimestamp;


    public bool isMusicOn = true;
    public bool isSoundOn = true;

    public int battleWorld = 1;
    public int battleStage = 1;

    public string fileName = "EncryptedData";
    public string es2Password;

    public Inventory bag;
    public CharacterManager characterList;
    public StoryDataManager storyManager;

    public ES2Settings.SaveLocation saveLocation;
    ES2Settings es2Setting;
    public bool readyToUse = false;

    public UnityEngine.TextAsset heroPrototype;
    public UnityEngine.TextAsset inventoryPrototype;
    public UnityEngine.TextAsset stagePrototype;
    public UnityEngine.TextAsset partyPrototype;

    void Awake()
    {
        // A second copy is destroyed before Initial runs, so the first instance's settings and
        // loaded data stay in place; the return stops this copy from overwriting the static
        // instance.
        if (instance != null)
        {
            // Engine code tried to create a new instance of this singleton => disregard
            DestroyImmediate(gameObject);
            return;
        }

        // We use DontDestroyOnLoad to keep the Engine game object alive between level loads
        DontDestroyOnLoad(gameObject);

        // This was the first instantiation of our singleton, so we remember the instance for all future
        // accesses
        instance = this;

        Initial();
    }

    void Initial()
    {
        Application.targetFrameRate = 60;

        // Encryption
        es2Setting = new ES2Settings(fileName);
        es2Setting.saveLocation = saveLocation;
        es2Setting.optimizeMode = ES2Settings.OptimizeMode.Fast;
        // Only a non-empty password turns on AES128; with an empty one the fields are written
        // unencrypted.
        if (es2Password.Length > 0)
        {
            es2Setting.encrypt = true;
            es2Setting.encryptionType = ES2Settings.EncryptionType.AES128;
            es2Setting.encryptionPassword = es2Password;
        }

        // Force auto rotation for horizontal view only since the game mechanic is horizontal view oriented
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
        // AutoRotation follows the four flags above, so the screen turns between the two landscape
        // sides only.
        Screen.orientation = ScreenOrientation.AutoRotation;
    }

    void Start()
    {
        StartCoroutine(Initialize());
    }

    /// <summary>
    /// Wait for the database, then load and save the game
    /// </summary>
    IEnumerator Initialize()
    {
        // Other code can poll this flag; it stays false until the database is ready and the data
        // has been loaded and saved once.
        readyToUse = false;
        while (DBManager.instance == null)
        {
            yield return null;
        }
        while (!DBManager.instance.readyToUse) //wait for dbManager
        {
            yield return null;
        }

        LoadGame();

        // Saving straight after loading writes the starting data on first launch, so every key
        // exists on the next run.
        SaveGame();

        readyToUse = true;
    }

    /// <summary>
    /// Generate the unique id for accessing ES2
    /// Tag will separate each key (just like different index in postgres) 
    /// EncryptedData?tag=foo
    /// </summary>
    string GetIdentifier(string key)
    {
        // For example, key "mp" with the default file name gives "EncryptedData?tag=mp".
        return fileName + "?tag=" + key;
    }

    /// <summary>
    /// Check the existance of a field
    /// </summary>
    bool FieldExist(string key)
    {
        return ES2.Exists(GetIdentifier(key), es2Setting);
    }

    /// <summary>
    /// Load a field based on the key
    /// </summary>
    T LoadField<T>(string key)
    {
        return ES2.Load<T>(GetIdentifier(key), es2Setting);
    }

    /// <summary>
    /// Save a field into the slot based on the key
    /// </summary>
    void SaveField<T>(T data, string key)
    {
        ES2.Save(data, GetIdentifier(key), es2Setting);
    }

    public void LoadGame()
    {
        // Missing keys mean first launch: stage and mission start at 1, and resources and mp start
        // at 0.
        playerStage.Value = FieldExist("playerStage") ? LoadField<int>("playerStage") : 1;
        playerMission.Value = FieldExist("playerMission") ? LoadField<int>("playerMission") : 1;
        meleeResource.Value = FieldExist("meleeResource") ? LoadField<int>("meleeResource") : 0;
        rangeResource.Value = FieldExist("rangeResource") ? LoadField<int>("rangeResource") : 0;
        magicResource.Value = FieldExist("magicResource") ? LoadField<int>("magicResource") : 0;
        mp = FieldExist("mp") ? LoadField<int>("mp") : 0;

        // On first launch CreateHeroData sets characterList itself, but the line below still
        // rebuilds it from the returned data.
        JSONObject loadedCharData = FieldExist("heroData") ? new JSONObject(LoadField<string>("heroData")) : CreateHeroData();
        JSONObject loadedInventory = FieldExist("inventory") ? new JSONObject(LoadField<string>("inventory")) : CreateInventoryData();
        tutorialCheckList = FieldExist("tutorial") ? new JSONObject(LoadField<string>("tutorial")) : new JSONObject(JSONObject.Type.ARRAY);
        availableStage = FieldExist("availableStage") ? new JSONObject(LoadField<string>("availableStage")) : CreateAvailableStage();
        partyData = FieldExist("partyData") ? new JSONObject(LoadField<string>("partyData")) : CreatePartyData();
        storyManager = FieldExist("readStoryList") ? new StoryDataManager(new JSONObject(LoadField<string>("readStoryList"))) : new StoryDataManager(new JSONObject(JSONObject.Type.ARRAY));
        // ToBinary and FromBinary keep the DateTimeKind; with no saved value the clock starts at
        // the current local time.
        hpGeneratateTimestamp = FieldExist("hpGeneratateTimestamp") ? System.DateTime.FromBinary(LoadField<long>("hpGeneratateTimestamp")) : System.DateTime.Now;

        // A missing setting counts as on.
        ActivateMusic(!FieldExist("musicSettings") || LoadField<bool>("musicSettings"));
        ActivateSound(!FieldExist("soundSettings") || LoadField<bool>("soundSettings"));

        bag = new Inventory(loadedInventory);
        characterList = new CharacterManager(loadedCharData);
    }

    /// <summary>
    /// LoadGame must run first, because characterList, bag and the JSON fields are dereferenced
    /// here.
    /// </summary>
    public void SaveGame()
    {
        SaveField<int>(playerStage.Value, "playerStage");
        SaveField<int>(playerMission.Value, "playerMission");
        SaveField<int>(meleeResource.Value, "meleeResource");
        SaveField<int>(rangeResource.Value, "rangeResource");
        SaveField<int>(magicResource.Value, "magicResource");
        SaveField<int>(mp, "mp");

        SaveField<string>(characterList.data.ToString(), "heroData");
        SaveField<string>(bag.data.ToString(), "inventory");
        SaveField<string>(partyData.ToString(), "partyData");
        SaveField<string>(availableStage.ToString(), "availableStage");
        SaveField<string>(tutorialCheckList.ToString(), "tutorial");
        SaveField<string>(storyManager.RawData.ToString(), "readStoryList");
        SaveField<long>(hpGeneratateTimestamp.ToBinary(), "hpGeneratateTimestamp");

        SaveField<bool>(isMusicOn, "musicSettings");
        SaveField<bool>(isSoundOn, "soundSettings");
    }

    /// <summary>
    /// Initial data for hero
    /// </summary>
    JSONObject CreateHeroData()
    {
        // Fresh data starts with character 1 unlocked.
        characterList = new CharacterManager(null);
        characterList.UnlockNewCharacter(1);
        return characterList.data;
    }
    /// <summary>
    /// Initial data for inventory
    /// </summary>
    JSONObject CreateInventoryData()
    {
        bag = new Inventory(null);
        return bag.data;
    }

    JSONObject CreateAvailableStage()
    {
        return new JSONObject(stagePrototype.text);
    }

    JSONObject CreatePartyData()
    {
        return new JSONObject(partyPrototype.text);
    }

    public void ActivateMusic(bool isEnable)
    {
        if (isMusicOn != isEnable)
        {
            isMusicOn = isEnable;
        }

        // Audio errors are swallowed, so the flag is still updated when AudioController fails;
        // this method pauses music when it is off and resumes it when it is on.
        try
        {
            if (!isMusicOn) AudioController.PauseMusic();
            else AudioController.UnpauseMusic();
        }
        catch { }
    }

    public void ActivateSound(bool isEnable)
    {
        if (isSoundOn != isEnable)
        {
            isSoundOn = isEnable;
        }

        try
        {
            // Sound effects play at 0.7 volume when on and are muted with 0 when off.
            AudioController.SetCategoryVolume("FX", isSoundOn ? 0.7f : 0);
        }
        catch { }
    }

    public void RefreshAudioSettings()
    {
        ActivateMusic(isMusicOn);
        ActivateSound(isSoundOn);
    }

    public void SaveTutorial(string id)
    {
        // The check keeps each id in the list at most once.
        if (IsTutorialOpened(id) == false)
        {
            this.tutorialCheckList.Add(id);
        }
    }

    public bool IsTutorialOpened(string id)
    {
        for (int i = 0; i < this.tutorialCheckList.Count; i++)
        {
            // Entries are compared by their string value.
            if (this.tutorialCheckList[i].str == id)
            {
                return true;
            }
        }
        return false;
    }

    public void ResetTutorial()
    {
        // This clears the list in memory only; the stored copy changes on the next SaveGame.
        this.tutorialCheckList.Clear();
    }
}
