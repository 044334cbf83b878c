/*
 * Manages status effects on units. Status rows for skills are loaded from db_skill, added to a
 * unit as Status entries with a matching icon slot, counted down each frame and fired on their
 * trigger timers. The statusEffect list and the statusDisplay slots share indices, so every add
 * and removal touches both at the same position. A Duration or TriggerTime of -1 means that timer
 * never runs. LoadStatusInfo must run before AddStatus or GetSkillInfo.
 */
using UniLinq;
using UnityEngine;
using System.Collections;

public class CharacterStatusProcess  {

	/// <summary>
	/// Loads only skills whose extra_status is not '---'.
	/// </summary>
	public const string statusQuery = "SELECT skill_id,extra_status,extra_status_timeout,extra_status_trigger_time FROM db_skill WHERE extra_status != '---'" ;
	public static Hashtable[] allStatusInfo;

	public static void LoadStatusInfo() {
        string[] columns = {"skill_id","extra_status","extra_status_timeout","extra_status_trigger_time"};
        allStatusInfo = DBManager.instance.fetchAll(statusQuery ,null , columns );
	}

    /// <summary>
    /// Clamps Duration at zero, so 0.3 left with a deltaTime of 0.5 gives 0 and removes the status.
    /// Player units also refresh the player controller. A status removed this frame still has its
    /// trigger timer processed, and any exception from that step is discarded.
    /// </summary>
    public static void ProceedStatus(Unit target , float deltaTime) {

        for(int i = 0 ; i < target.statusEffect.Count ; i++) {
            Status effect = target.statusEffect[i];
            if(effect.Duration != -1f) {  
                effect.Duration = Mathf.Clamp( effect.Duration - deltaTime ,0f ,Mathf.Infinity);
                if( effect.Duration == 0f ) {
                    // The index is stepped back after RemoveAt, so the next entry is not skipped
                    // this frame. The display slot is removed at the same index to stay in line.
                    target.statusEffect.RemoveAt(i);
                    target.statusDisplay.Disappear(i);
                    i--;
                    if( target.gameObject.tag == "Player") {
                        BattleManager.instance.playerController.RefreshStatus();
                    }                    
                }

                try 
                {
                if( effect.TriggerTime != -1f )
                    {   
                        effect.TriggerTime = Mathf.Clamp( effect.TriggerTime - deltaTime ,0f ,Mathf.Infinity);
                        if(effect.TriggerTime == 0f ) {
                            ActivateTriggerStatus(target, effect.Codename);
                            effect.RefreshTrigger();
                        }
                    }
                }
                catch {
                }
             }
        }
    }    
    /// <summary>
    /// Only "BLEEDING" has a trigger effect; any other code does nothing.
    /// </summary>
    public static void ActivateTriggerStatus(Unit target , string status) {
        switch(status) {
            case "BLEEDING":
                ProcessBleeding(target);
            break;
        }
    }
    /// <summary>
    /// Appends a new Status even if the unit already has that code and shows its icon at the last
    /// index. A player unit also refreshes the player controller.
    /// </summary>
    public static void AddStatus( Unit target ,int skillId ,  string status ) {
        Hashtable newStatus = GetSkillInfo(skillId , status );        
        Status newStatusEffect = new Status(newStatus);
        target.statusEffect.Add(newStatusEffect);
        target.statusDisplay.DisplayIcon(status , target.statusEffect.Count - 1);
        if( target.gameObject.tag == "Player") {
            BattleManager.instance.playerController.RefreshStatus();
        }
    }
    /// <summary>
    /// A unit with a "STUN" status cannot make a normal attack.
    /// </summary>
    public static bool IsBlockNormalAttack(Unit target) {
        return (CharacterStatusProcess.HasStatus(target,"STUN"));
    }
    /// <summary>
    /// Returns false when the lookup throws.
    /// </summary>
    public static bool HasStatus(Unit target , string statusCode) {
        bool result = false;
        
        try {
            result = target.statusEffect.Where( s => s.Codename == statusCode ).Count() >= 1;
        }
        catch {
        }
        return result;        
    }

    /// <summary>
    /// A skillId of 0 matches the first row with that status. First throws when no row matches.
    /// </summary>
    public static Hashtable GetSkillInfo(int skillId , string status) {
        return allStatusInfo.Where( row => 
                    row["extra_status"].ToString() == status && ( skillId == 0 || ( (int)row["skill_id"]) == skillId ) ).First();
    }

    /// <summary>
    /// Applies bleeding damage through the same OnHit path as a normal hit, marked as critical.
    /// </summary>
    public static void ProcessBleeding(Unit target) {
        int damage = SkillCalculator.Bleeding(target);        
        JSONObject cmd = new JSONObject(JSONObject.Type.OBJECT);
        cmd.AddField("dmg",damage);
        cmd.AddField("cri",true);
        target.OnHit(cmd);        
    }

    /// <summary>
    /// Removes every timed status and keeps those with Duration -1. The index is stepped back after
    /// each removal, as in ProceedStatus.
    /// </summary>
    public static void RemoveAllDurationStatus(Unit target) {
        for (int i = 0; i < target.statusEffect.Count; i++) {
                if(target.statusEffect[i].Duration != -1f) {
                    target.statusEffect.RemoveAt(i);
                    target.statusDisplay.Disappear(i);
                    i--;
                }
        }
    }
}
