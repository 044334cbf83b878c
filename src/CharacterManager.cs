/*
 * Keeps a player's owned characters as a JSON array and builds or updates their entries from
 * database rows. The db_character column names and the whole db_skill table are loaded into static
 * fields when the first instance is constructed, and every instance shares them. Lookups scan the
 * array for a matching character_id. Unlocking appends an entry built from a db_character row,
 * while upgrade, equip and post-battle calls edit an existing entry in place.
 */
using System.Collections;

public class CharacterManager
{
    #region Prepare Statement

    public const string queryHeroInfo = @"SELECT * FROM db_character WHERE character_id=?";
    public const string queryAllHeroInfo = @"SELECT * FROM db_character";
    public const string querySkillDb = @"SELECT * from db_skill";

    #endregion

    #region Static Fields

    /// <summary>
    /// Column list passed to every db_character fetch so that rows come back keyed by these names;
    /// it is filled once and shared by every instance.
    /// </summary>
    public static string[] heroInfoFields;
    /// <summary>
    /// Cached db_skill rows read by GetSkillInfo; once filled, they are never reloaded.
    /// </summary>
    private static Hashtable[] skillDB;

    #endregion

    private JSONObject rawData; //api_unit part of the response

    public CharacterManager(JSONObject input)
    {
        if (heroInfoFields == null)
            heroInfoFields = DBManager.instance.getColumnName("db_character");


        if (skillDB == null)
            skillDB = DBManager.instance.fetchAll(querySkillDb, null, null);

        SetRaw(input);
    }

    #region Accessors

    public JSONObject data
    {
        get
        {
            return rawData;
        }
    }

    #endregion

    #region Public Methods

    public void SetRaw(JSONObject input)
    {
        // A null input becomes an empty array, so rawData is never null and lookups simply find
        // nothing.
        if (input == null)
            rawData = new JSONObject(JSONObject.Type.ARRAY);
        else
            rawData = input;
    }

    /// <summary>
    /// Linear scan by character_id. The output stays null when no entry matches, and if ids repeat,
    /// the first match wins.
    /// </summary>
    public void GetCharacterData(int charId, out JSONObject output)
    {
        output = null;
        for (var i = 0;i < rawData.Count;i++)
            if (rawData[i]["character_id"].n == charId)
            {
                output = rawData[i];
                return;
            }
    }

    public Hashtable[] GetCharacterInfo()
    {
        var parameters = new ArrayList();

        return DBManager.instance.fetchAll(queryAllHeroInfo, parameters, heroInfoFields);
    }

    public Hashtable GetCharacterInfoId(int charId)
    {
        var parameters = new ArrayList();
        parameters.Add(charId);
        return DBManager.instance.fetchAll(queryHeroInfo, parameters, heroInfoFields)[0];
    }

    public void GetCharacterInfoCharId(int charId, out JSONObject output)
    {
        var parameters = new ArrayList();
        parameters.Add(charId);
        output = CreateNewCharacterData(DBManager.instance.fetchAll(queryHeroInfo, parameters, heroInfoFields)[0]);
    }

    public void UnlockNewCharacter(int charId)
    {
        JSONObject characterData = null;
        GetCharacterData(charId, out characterData);

        // An entry is added only when the id is absent, so unlocking an owned character leaves its
        // entry untouched and appends no duplicate.
        if (characterData == null)
        {
            var parameters = new ArrayList();
            parameters.Add(charId);
            characterData = CreateNewCharacterData(DBManager.instance.fetchAll(queryHeroInfo, parameters, heroInfoFields)[0]);
            rawData.Add(characterData);
        }
    }

    /// <summary>
    /// Builds a level 1 entry from one db_character row. hp and hp_max both start at the row's hp,
    /// and critical_chance comes from power with a zero base. The skill codename and cooldown come
    /// from the cached skill table, and every equipment and bonus field starts at zero or empty.
    /// </summary>
    public JSONObject CreateNewCharacterData(Hashtable databaseInfo)
    {
        var output = new JSONObject(JSONObject.Type.OBJECT);

        output.AddField("character_id", (int)databaseInfo["character_id"]);
        output.AddField("codename", (string)databaseInfo["name"]);
        output.AddField("prefab_code", (string)databaseInfo["prefab_code"]);
        output.AddField("attack_type", (string)databaseInfo["attack_type"]);
        output.AddField("level", 1);
        output.AddField("level_max", (int)databaseInfo["level_max"]);
        output.AddField("hp", (int)databaseInfo["hp"]);
        output.AddField("hp_max", (int)databaseInfo["hp"]);
        output.AddField("power", (int)databaseInfo["power"]);
        // attack_speed is converted to text and then parsed, so any numeric type the row holds
        // becomes a float.
        output.AddField("speed", float.Parse(databaseInfo["attack_speed"].ToString()));
        output.AddField("critical_chance", UnitUtils.CalculateCriticalChance((int)output["power"].n, 0));
        output.AddField("critical_damage", (int)databaseInfo["critical_dmg"]);

        //Get skill infomation
        output.AddField("skill_id", (int)databaseInfo["skill_id"]);
        var skillInfo = GetSkillInfo((int)databaseInfo["skill_id"]);
        output.AddField("skill_codename", (string)skillInfo["codename"]);
        output.AddField("skill_cooldown", float.Parse(skillInfo["cooldown"].ToString()));

        output.AddField("equipment_id", 0);
        output.AddField("bonus_hp", 0);
        output.AddField("bonus_power", 0);
        output.AddField("bonus_speed", 0);
        output.AddField("bonus_critical_chance", 0);
        output.AddField("bonus_critical_damage", 0);
        output.AddField("bonus_passive_codename", string.Empty);

        return output;
    }

    public Hashtable GetSkillInfo(int skillId)
    {
        // Create new skillDB if it's emtpy.
        if (skillDB == null)
            skillDB = DBManager.instance.fetchAll(querySkillDb, null, null);

        // Returns the first cached row whose skill_id matches, or null when none does.
        foreach (Hashtable skill in skillDB)
        {
            if ((int)skill["skill_id"] == skillId)
            {
                return skill;
            }
        }

        return null;
    }

    public void UpdateHeroAfterBattle(Hero hero)
    {
        JSONObject characterData = null;
        GetCharacterData(hero.characterId, out characterData);

        if (characterData == null)
        {
            Debug.LogError("Could not found character data");
            return;
        }
        // Only hp is written back; the hero's other stats are not copied.
        characterData["hp"].n = hero.hp;
    }

    /// <summary>
    /// level is the hero's current level; the db_stat row for level + 1 supplies the hp and power
    /// gains.
    /// </summary>
    public void UpgradeHero(int charId, int level)
    {
        JSONObject heroData = null;
        GetCharacterData(charId, out heroData);

        var columns = new string[] { "hp" };
        var parameters = new ArrayList();
        // Both queries below reuse this one parameter list, so both read the same db_stat row.
        parameters.Add(level + 1);
        Hashtable[] result = null;

        result = DBManager.instance.fetchAll("SELECT hp FROM db_stat WHERE level=? LIMIT 1", parameters, columns);
        var statBonusHp = (int)result[0]["hp"];

        columns = new string[] { "power" };
        result = DBManager.instance.fetchAll("SELECT power FROM db_stat WHERE level=? LIMIT 1", parameters, columns);
        var statBonusPower = (int)result[0]["power"];

        //add level
        heroData["level"].n = level + 1;
        heroData["hp_max"].n = heroData["hp_max"].n + statBonusHp;
        // hp is refilled to the new hp_max plus the equipment bonus. For example, hp_max 100 with
        // a stat gain of 20 and bonus_hp 5 gives hp_max 120 and hp 125.
        heroData["hp"].n = heroData["hp_max"].n + heroData["bonus_hp"].n;
        heroData["power"].n = heroData["power"].n + statBonusPower;

    }

    public void EquipItem(int charId, JSONObject equipmentData)
    {
        JSONObject heroData = null;
        GetCharacterData(charId, out heroData);

        // Each bonus field is replaced rather than added to, so a new item overwrites the previous
        // item's bonuses.
        heroData["equipment_id"] = equipmentData["equipment_id"];
        heroData["bonus_hp"] = equipmentData["bonus_hp"];
        heroData["bonus_power"] = equipmentData["bonus_power"];
        heroData["bonus_speed"] = equipmentData["bonus_speed"];
        heroData["bonus_critical_chance"] = equipmentData["bonus_critical_chance"];
        heroData["bonus_critical_damage"] = equipmentData["bonus_critical_damage"];
        heroData["bonus_passive_codename"] = equipmentData["bonus_passive_codename"];
    }
    #endregion
}
