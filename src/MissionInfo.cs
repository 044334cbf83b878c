/*
 * Tracks unlocked missions in a JSON object with one array per world, under keys "stage001" to
 * "stage005", each holding unlocked stage numbers in the order they were appended. UplockNextStage
 * asks the mission database whether the next stage exists, then appends it, or opens stage 1 of
 * the next world. The query methods only walk worlds in sequence from 1 and stop at the first
 * missing key. So a world counts only if every earlier world has an entry.
 */
using System.Collections;
using UnityEngine;


public class MissionInfo 
{
    public const int MAXIMUM_WORLD = 5;

    /// <summary>
    /// The two parameters are bound in order: world, then stage.
    /// </summary>
    public const string queryNextId = "SELECT stage FROM db_mission WHERE world=? and stage=?";
    JSONObject rawData;
    public MissionInfo(JSONObject input)
    {
        SetRaw(input);
    }

    public JSONObject data
    {
        get
        {
            return rawData;
        }
    }
 
    public void SetRaw(JSONObject input)
    {
        // A null input leaves an empty JSON array in place, so the query methods find no world
        // keys instead of dereferencing null.
        if (input == null)
        {
            rawData = new JSONObject(JSONObject.Type.ARRAY);
        }
        else
        {
            rawData = input;
        }
    }


    public void UplockNextStage(int world, int stage)
    {
        ArrayList prams = new ArrayList();
        prams.Add(world);
        prams.Add(stage + 1);
        // Passing stage + 1 checks whether the next stage exists in db_mission. For world 2 at
        // stage 4, the lookup is world 2, stage 5.
        object nextStage = DBManager.instance.fetchOne(queryNextId, "stage", prams);
        int stageToUnlock = 0;
      
        if (nextStage == null)
        {
            stageToUnlock = 1;

            // After the last stage of world 5, no further world is opened.
            if (world + 1 <= MAXIMUM_WORLD)
            {
                world = world + 1;
                Debug.Log("next w"+world+", s" + stageToUnlock);
                if (!isUnlock(world, stageToUnlock))
                {
                    JSONObject stages = new JSONObject(JSONObject.Type.ARRAY);
                    stages.Add(1);
                    // world.ToString("000") pads the number, so world 3 becomes the key
                    // "stage003".
                    rawData.AddField("stage" + world.ToString("000"), stages);
                }
            }
        }
        else
        {
            stageToUnlock = (int)nextStage;
            Debug.Log("next w" + world + ", s" + stageToUnlock);
            if (!isUnlock(world, stageToUnlock))
            {
                // This assumes the current world's key already exists; it appends to that array
                // and does not create it.
                rawData["stage" + world.ToString("000")].Add(stageToUnlock);
            }
        }
    }

    public bool isUnlock(int world, int stage)
    {
        string worldName = "stage" + world.ToString("000");
        bool result = false;
        if (rawData.HasField(worldName))
        {
            JSONObject stages = rawData[worldName];
            for (int i = 0; i < stages.Count; i++)
            {
                // The stored number is read through n and compared with the integer stage.
                if (stages[i].n == stage)
                {
                    result = true;
                    break;
                }
            }
        }
        return result;
    }


    /// <summary>
    /// Returns the highest world number reachable without a gap from world 1, with its stage array
    /// in result. With keys for worlds 1 and 2 only, it returns 2. With no "stage001" key, it
    /// returns 0 and result stays null.
    /// </summary>
    public int FindLastestWorld(out JSONObject result)
    {
        string worldName = string.Empty;
        result = null;
        int lastestWorld = 0;
        for (int i = 1; i <= MissionInfo.MAXIMUM_WORLD; i++)
        {
            worldName = "stage" + i.ToString("000");
            if (rawData.HasField(worldName))
            {
                result = rawData[worldName];
                lastestWorld = i;
            }
            else
            {
                break;
            }
        }
        return lastestWorld;
    }

    public void FindLastWorldAndStage(out int worldId, out int stage)
    {
        JSONObject stageList = null;
        worldId = FindLastestWorld(out stageList);
        // The last element is the most recently appended stage. This needs at least one world,
        // because with none stageList is null.
        stage = (int)stageList[stageList.Count - 1].n;
    }

    public int CountMission()
    {
        string worldName = string.Empty;

        JSONObject result = null;
        int countMission = 0;
        for (int i = 1; i <= MissionInfo.MAXIMUM_WORLD; i++)
        {
            worldName = "stage" + i.ToString("000");
            if (rawData.HasField(worldName))
            {
                result = rawData[worldName];
                // Sums stage counts across consecutive worlds. For example, "stage001" [1,2,3] and
                // "stage002" [1] give 4.
                countMission += result.Count;
            }
            else
            {
                break;
            }
        }
        return countMission;
    }
}
