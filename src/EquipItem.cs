/*
 * Equips the item whose id is in equipmentId on the character whose id is in the owner's "FSM"
 * variable nCharacterId, doing all the work in OnEnter before finishing. Its stat row is read from
 * db_equipment and turned into a JSON object of bonuses and an optional passive skill codename.
 * Any item already equipped goes back into the bag, and its entry in groupI, groupII or groupIII
 * gets one more copy and a RELOAD. The new item then leaves the bag, and the stock, confirm,
 * status and equipment FSMs are updated to match.
 */
using UnityEngine;
using System.Collections;
using HutongGames.PlayMaker;

[ActionCategory("VV")]
public class EquipItem : FsmStateAction {
	public FsmOwnerDefault gameObject;
	
	[RequiredField]
	public FsmGameObject fsmEquipment;
	
	[RequiredField]
	public FsmInt equipmentId;
	
	[RequiredField]
	public FsmGameObject groupI;
	
	[RequiredField]
	public FsmGameObject groupII;
	
	[RequiredField]
	public FsmGameObject groupIII;
	
	[RequiredField]
	public FsmGameObject fsmStock;
	
	[RequiredField]
	public FsmGameObject fsmConfirm;
	
	public FsmBool StoreForceCloseItemDetail;
	
	public override void Reset ()
	{
		gameObject = null;	
	}
	
	public override void OnEnter ()
	{
		SetData();	
		Finish();
	}
	
	void SetData()
	{
		GameObject go 			= Fsm.GetOwnerDefaultTarget(gameObject);
		PlayMakerFSM statusFSM 	= ActionHelpers.GetGameObjectFsm(go, "FSM");

		// These keys serve both as the SELECT column list and as the keys read back from each
		// result Hashtable, so a column added here is also fetched.
		string[] returnKeys = new string[] { "hp" , "power" , "critical_chance" , "critical_dmg" , "attack_speed" , "skill_id" };
		Hashtable[] rs = null;
		ArrayList bindings = new ArrayList();
		bindings.Add(equipmentId.Value);

		bool firsts = true;
		string raw_select = "SELECT ";
		// Joins keys with commas, putting no comma before the first, giving "SELECT
		// hp,power,critical_chance,critical_dmg,attack_speed,skill_id".
		foreach (string key in returnKeys) {
			raw_select += firsts == false ? "," + key : key;
			firsts = false;
		}
		raw_select += " FROM db_equipment WHERE equipment_id=? LIMIT 1";

		rs = DBManager.instance.fetchAll(raw_select, bindings, returnKeys);
		
		// With a null or empty result nothing is equipped or changed, and the action still
		// finishes.
		if(rs != null)
		{
			if(rs.Length > 0)
			{
				int hp = (int)rs[0]["hp"];
				int power = (int)rs[0]["power"];
				int critical_chance = (int)rs[0]["critical_chance"];
				int critical_dmg = (int)rs[0]["critical_dmg"];
				// attack_speed goes through ToString and float.Parse, so the stored value becomes
				// a float whatever numeric type the database returns.
				float atk_speed = float.Parse(rs[0]["attack_speed"].ToString());
				
				JSONObject equipment = new JSONObject(JSONObject.Type.OBJECT);
				equipment.AddField("equipment_id",equipmentId.Value);
				equipment.AddField("bonus_hp",hp);
				equipment.AddField("bonus_power",power);
				equipment.AddField("bonus_critical_chance",critical_chance);
				equipment.AddField("bonus_critical_damage",critical_dmg);
				equipment.AddField("bonus_speed",atk_speed);
				int skillID = (int)rs[0]["skill_id"];
				// The skill table is queried only for skill ids above 0, and the codename only
				// when the type is "passive". For example, skill_id 0 gives an empty codename with
				// no extra query.
				string skillType = (skillID > 0) ? ReadString("db_skill","skill_id",((int)rs[0]["skill_id"]).ToString(),"skill_type") : string.Empty;
				equipment.AddField("bonus_passive_codename", (skillID > 0 && skillType == "passive") ? ReadString("db_skill","skill_id",((int)rs[0]["skill_id"]).ToString(),"codename") : string.Empty);
				Debug.Log(equipment);
				
				// GET & EQUIP NEW ITEM ================================================================================ //
				CharacterManager characterman = SaveGameManager.instance.characterList;
				JSONObject character = null;
				characterman.GetCharacterData(statusFSM.FsmVariables.GetFsmInt("nCharacterId").Value,out character);
				Inventory bag = SaveGameManager.instance.bag;
				// RETURN OLD ITEM ===================================================================================== //
				if(int.Parse(character["equipment_id"].ToString()) > 0)
				{
					bag.Modify( int.Parse(character["equipment_id"].ToString()), 1 );
					// When no child in the three groups has this id, the lookup returns null and
					// only the bag count changes.
					PlayMakerFSM exItem = this.GetEquippedItemChoiceFSM( int.Parse(character["equipment_id"].ToString()) );
					if(exItem != null)
					{
						exItem.FsmVariables.GetFsmInt("nAmount").Value += 1;
						exItem.SendEvent("RELOAD");
					}
				}
				characterman.EquipItem(statusFSM.FsmVariables.GetFsmInt("nCharacterId").Value,equipment);
				
				// REMOVE FIRED ITEM =================================================================================== //
				bag.Modify( equipmentId.Value, -1 );
				// True once the last copy is used. For example, an amount of 1 becomes 0 after
				// Modify(-1), which sets the flag.
				StoreForceCloseItemDetail.Value = (bag.GetAmount(equipmentId.Value) <= 0) ? true : false;
				PlayMakerFSM stk = ActionHelpers.GetGameObjectFsm(fsmStock.Value, "FSM");
				// The stock FSM keeps its own counter apart from the bag, so it is lowered here as
				// well and then copied into the confirm FSM's nStock.
				stk.FsmVariables.GetFsmInt("nAmount").Value -= 1;
				stk.SendEvent("RELOAD");
				PlayMakerFSM confirm = ActionHelpers.GetGameObjectFsm(fsmConfirm.Value, "FSM");
				confirm.FsmVariables.GetFsmInt("nStock").Value = stk.FsmVariables.GetFsmInt("nAmount").Value;
				
				// UPDATE EQUIPMENT ITEM ON STATUS PAGE ================================================================ //
				statusFSM.FsmVariables.GetFsmInt("nEquipmentId").Value = int.Parse(equipment["equipment_id"].ToString());
				PlayMakerFSM equipmentFSM = ActionHelpers.GetGameObjectFsm(fsmEquipment.Value, "FSM");
				equipmentFSM.FsmVariables.GetFsmInt("nEquipmentId").Value = int.Parse(equipment["equipment_id"].ToString());
			}
		}
	}
	
	/// <summary>
	/// Reads one column from the first row whose inKeyName equals inKeyValue and casts it to
	/// string. It indexes rs[0] without checking for rows, so the caller only passes skill ids that
	/// are above 0.
	/// </summary>
	string ReadString(string inTableName , string inKeyName , string inKeyValue , string inResultKey)
	{
		string[] returnKeys = new string[] { inResultKey };
		Hashtable[] rs = null;
		ArrayList bindings = new ArrayList();
		bindings.Add(inKeyValue);

		string raw_select = "SELECT " + inResultKey + " FROM " + inTableName + " WHERE " + inKeyName+ "=? LIMIT 1";
		
		rs = DBManager.instance.fetchAll(raw_select, bindings, returnKeys);
		return (string)rs[0][inResultKey];
	}
	
	
	/// <summary>
	/// Searches the children of groupI, then groupII, then groupIII. It returns the "FSM" of the
	/// first child whose nEquipmentId matches, or null when none does. Every child must carry an
	/// FSM named "FSM".
	/// </summary>
	PlayMakerFSM GetEquippedItemChoiceFSM(int inEquipmentId)
	{
		PlayMakerFSM equipment;
		foreach(Transform child in groupI.Value.transform) 
		{	
			equipment 	= ActionHelpers.GetGameObjectFsm(child.gameObject, "FSM");
			
			if(equipment.FsmVariables.GetFsmInt("nEquipmentId").Value == inEquipmentId)
			{	return equipment;	}
		}
		foreach(Transform child in groupII.Value.transform) {	
			equipment 	= ActionHelpers.GetGameObjectFsm(child.gameObject, "FSM");
			
			if(equipment.FsmVariables.GetFsmInt("nEquipmentId").Value == inEquipmentId)
			{	return equipment;	}
		}
		foreach(Transform child in groupIII.Value.transform) {
			equipment 	= ActionHelpers.GetGameObjectFsm(child.gameObject, "FSM");
			
			if(equipment.FsmVariables.GetFsmInt("nEquipmentId").Value == inEquipmentId)
			{	return equipment;	}
		}
		return null;
	}
}
