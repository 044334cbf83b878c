/*
 * Sells the amount chosen in the confirm-sell FSM of the equipment selected in the item manager
 * FSM. Those copies are removed from the bag, and sell price × amount is added to one of three
 * resources chosen by sell_type, capped at 99999999. The selected item entry then gets the bag's
 * remaining count and a RELOAD. The item manager is RESET once stock reaches zero, and the status
 * FSM is told to RELOAD.
 */
using UnityEngine;
using System.Collections;
using HutongGames.PlayMaker;

[ActionCategory("VV")]
public class SellItem : FsmStateAction {
	public FsmOwnerDefault gameObject;
	
	[RequiredField]
	public FsmGameObject fsmItemManager;
	
	[RequiredField]
	public FsmGameObject fsmEquipment;
	
	[RequiredField]
	public FsmGameObject fsmConfirmSell;
	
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
		
		PlayMakerFSM itemManagerFSM 	= ActionHelpers.GetGameObjectFsm(fsmItemManager.Value, "FSM");
		
		PlayMakerFSM confirmSellFSM = ActionHelpers.GetGameObjectFsm(fsmConfirmSell.Value, "FSM");
		
		string[] returnKeys = new string[] { "hp" , "power" , "critical_chance" , "critical_dmg" , "attack_speed" , "skill_id" , "sell" , "sell_type" };
		Hashtable[] rs = null;
		ArrayList bindings = new ArrayList();
		// The equipment id comes from the item manager's nEquipmentId rather than from a field of
		// this action.
		bindings.Add(itemManagerFSM.FsmVariables.GetFsmInt("nEquipmentId").Value);

		bool firsts = true;
		string raw_select = "SELECT ";
		foreach (string key in returnKeys) {
			raw_select += firsts == false ? "," + key : key;
			firsts = false;
		}
		raw_select += " FROM db_equipment WHERE equipment_id=? LIMIT 1";

		rs = DBManager.instance.fetchAll(raw_select, bindings, returnKeys);
		
		if(rs != null)
		{
			if(rs.Length > 0)
			{
				int hp = (int)rs[0]["hp"];
				int power = (int)rs[0]["power"];
				int critical_chance = (int)rs[0]["critical_chance"];
				int critical_dmg = (int)rs[0]["critical_dmg"];
				float atk_speed = float.Parse(rs[0]["attack_speed"].ToString());
				
				// REMOVE SELLED ITEM =================================================================================== //
				CharacterManager characterman = SaveGameManager.instance.characterList;
				JSONObject character = null;
				characterman.GetCharacterData(statusFSM.FsmVariables.GetFsmInt("nCharacterId").Value,out character);
				Inventory bag = SaveGameManager.instance.bag;
				// The bag is reduced by the confirm-sell FSM's nAmount before any resource is
				// credited.
				int amount = confirmSellFSM.FsmVariables.GetFsmInt("nAmount").Value;
				int sellPrice = (int)rs[0]["sell"];
				bag.Modify( itemManagerFSM.FsmVariables.GetFsmInt("nEquipmentId").Value, -amount );
				
				// For example, a sell price of 120 with an amount of 3 credits 360.
				int sellValue = sellPrice * amount;
				string sellType = (string)rs[0]["sell_type"];
				Debug.Log("Sell Type: " + sellType);
				// With a sell_type other than "ml", "rg" or "mg", no resource is credited, though
				// the bag has already been reduced.
				if(sellType == "ml")
				{
					SaveGameManager.instance.meleeResource.Value += sellValue;
					// Each resource is clamped after the addition, so 99999990 + 360 ends at
					// 99999999.
					if(SaveGameManager.instance.meleeResource.Value > 99999999)
					{	SaveGameManager.instance.meleeResource.Value = 99999999;	}
					Debug.Log("ml : " + SaveGameManager.instance.meleeResource.ToString());
				}
				else if(sellType == "rg")
				{
					SaveGameManager.instance.rangeResource.Value += sellValue;
					if(SaveGameManager.instance.rangeResource.Value > 99999999)
					{	SaveGameManager.instance.rangeResource.Value = 99999999;	}
					Debug.Log("rg : " + SaveGameManager.instance.rangeResource.ToString());
				}
				else if(sellType == "mg")
				{
					SaveGameManager.instance.magicResource.Value += sellValue;
					if(SaveGameManager.instance.magicResource.Value > 99999999)
					{	SaveGameManager.instance.magicResource.Value = 99999999;	}
					Debug.Log("mg : " + SaveGameManager.instance.magicResource.ToString());
				}
				
				// update equipment item for choose equipment rePosition =========================================== //
				// update item amount of choosen in sell confirm 
				int stock = bag.GetAmount(itemManagerFSM.FsmVariables.GetFsmInt("nEquipmentId").Value);
				// nAmount on the chosen entry is set to the bag's absolute remaining count, not
				// lowered by the amount sold.
				GameObject choosenItem = itemManagerFSM.FsmVariables.GetFsmGameObject("myItemChoice").Value;
				PlayMakerFSM choosenItemFSM  	= ActionHelpers.GetGameObjectFsm(choosenItem, "FSM");
				choosenItemFSM.FsmVariables.GetFsmInt("nAmount").Value = stock;
				choosenItemFSM.SendEvent("RELOAD");
				Debug.Log("Sell Value: " + sellValue);
				Debug.Log("Stock: " + stock);
				// Only a stock of exactly zero sends RESET to the item manager.
				if(stock == 0)
				{
					itemManagerFSM.SendEvent("RESET");
				}
				
				// UPDATE EQUIPMENT ITEM ON STATUS PAGE ================================================================ //
				statusFSM.SendEvent("RELOAD");
			}
		}
	}
	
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
}
