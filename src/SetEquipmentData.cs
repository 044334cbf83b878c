/*
 * Fills the detail and sell-confirm panels for the equipment id held in the owner FSM's
 * nEquipmentId, using one db_equipment row. When imageOnly is off, it writes the stat, name,
 * description and sell labels, sets the sell currency icons and the equipped marker, and resets
 * the sell amount. It also gives the confirm FSM the current stock and unit price. The item icons
 * are always set. Nothing happens for an id of 0 or below, or when no row is found.
 */
using UnityEngine;
using System.Collections;
using HutongGames.PlayMaker;

[ActionCategory("VV")]
public class SetEquipmentData : FsmStateAction {
	public FsmOwnerDefault gameObject;
	
	[RequiredField]
	public FsmGameObject statusManager;
	
	[RequiredField]
	public FsmGameObject confirmSellManager;
	
	[RequiredField]
	public FsmGameObject labelHP;
	
	[RequiredField]
	public FsmGameObject labelPower;
	
	[RequiredField]
	public FsmGameObject labelCriChance;
	
	[RequiredField]
	public FsmGameObject labelCriDamage;
	
	[RequiredField]
	public FsmGameObject labelASPD;
	
	[RequiredField]
	public FsmGameObject labelName;
	
	[RequiredField]
	public FsmGameObject labelDesc;
	
	[RequiredField]
	public FsmGameObject labelEquipped;
	
	[RequiredField]
	public FsmGameObject sprIcon;
	
	[RequiredField]
	public FsmGameObject labelSellValue;
	
	[RequiredField]
	public FsmGameObject sprSellIcon;
	
	[RequiredField]
	public FsmGameObject sprConfirmIcon;
	
	[RequiredField]
	public FsmGameObject labelSellConfirmValue;
	
	[RequiredField]
	public FsmGameObject sprSellConfirmIcon;
	
	[RequiredField]
	public FsmGameObject labelSellAmount;
	
	/// <summary>
	/// When true, only the two item icons are updated and every label and the confirm FSM values
	/// are left as they were.
	/// </summary>
	public bool imageOnly;
	
	/// <summary>
	/// One field is reused for each label in turn, so it ends up holding whichever label was
	/// assigned last.
	/// </summary>
	private UILabel _label;
	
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
		PlayMakerFSM itemManager 	= ActionHelpers.GetGameObjectFsm(go, "FSM");
		// Ids of 0 or below skip the query and every update.
		if(itemManager.FsmVariables.GetFsmInt("nEquipmentId").Value > 0)
		{
			string[] returnKeys = new string[] { "name","description","hp" , "power" , "critical_chance" , "critical_dmg" , "attack_speed" , "sell_type" , "sell" , "skill_id" };
			Hashtable[] rs = null;
			ArrayList bindings = new ArrayList();
			bindings.Add(itemManager.FsmVariables.GetFsmInt("nEquipmentId").Value);
	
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
					PlayMakerFSM statusFSM 	= ActionHelpers.GetGameObjectFsm(statusManager.Value, "FSM");
					PlayMakerFSM confirmSellFSM 	= ActionHelpers.GetGameObjectFsm(confirmSellManager.Value, "FSM");
					
					// This is the currency sprite for any sell_type other than "rg" and "mg". The
					// variable is reused later for the item icon name.
					string spriteName = "soul001";
					if(!imageOnly)
					{
						int hp = (int)rs[0]["hp"];
						_label 	= labelHP.Value.GetComponent<UILabel>();
						// NGUI color tags show values of 0 or below in white and positive values
						// in cyan, and [-] closes the color. For example, hp 25 becomes
						// "[00FFFF]25[-]".
						_label.text = ((hp <= 0) ? "[FFFFFF]" : "[00FFFF]") + hp.ToString() + "[-]";
						
						_label 	= labelPower.Value.GetComponent<UILabel>();
						int power = (int)rs[0]["power"];
						_label.text = ((power <= 0) ? "[FFFFFF]" : "[00FFFF]") + power.ToString() + "[-]";
						
						
						_label 	= labelCriChance.Value.GetComponent<UILabel>();
						int cris = (int)rs[0]["critical_chance"];
						// The two critical stats put a percent sign inside the colored span.
						_label.text =((cris <= 0) ? "[FFFFFF]" : "[00FFFF]") + cris.ToString() + "%[-]";
						
						_label 	= labelCriDamage.Value.GetComponent<UILabel>();
						int cridmg = (int)rs[0]["critical_dmg"];
						_label.text = ((cridmg <= 0) ? "[FFFFFF]" : "[00FFFF]") + cridmg.ToString() + "%[-]";
						
						float atk_speed = float.Parse(rs[0]["attack_speed"].ToString());
						_label 	= labelASPD.Value.GetComponent<UILabel>();
						_label.text = ((atk_speed <= 0.0f) ? "[FFFFFF]" : "[00FFFF]") + atk_speed.ToString() + "[-]";
						
						_label 	= labelName.Value.GetComponent<UILabel>();
						_label.text = (string) rs[0]["name"];
						
						_label 	= labelDesc.Value.GetComponent<UILabel>();
						_label.text = (string) rs[0]["description"];
						
						_label 	= labelSellValue.Value.GetComponent<UILabel>();
						_label.text = ((int)rs[0]["sell"]).ToString();
						
						int sell = (int)rs[0]["sell"];
						
						_label 	= labelSellConfirmValue.Value.GetComponent<UILabel>();
						_label.text = sell.ToString();
						
						string sellType = (string) rs[0]["sell_type"];
						UISprite sellIconSprite = sprSellIcon.Value.transform.GetComponent<UISprite>();
						UISprite sellConfirmIconSprite = sprSellConfirmIcon.Value.transform.GetComponent<UISprite>();
						
						// The same sprite goes on both the detail and the confirm sell icons.
						if(sellType == "rg"){
							spriteName = "soul002";
                        }
						else if(sellType == "mg"){
							spriteName = "soul003";
                        }
						
						sellIconSprite.spriteName = spriteName;
						sellConfirmIconSprite.spriteName = spriteName;
						
						// The equipped marker shows only when this item's id matches the status
						// FSM's nEquipmentId.
						labelEquipped.Value.SetActive(( itemManager.FsmVariables.GetFsmInt("nEquipmentId").Value == statusFSM.FsmVariables.GetFsmInt("nEquipmentId").Value ) ? true : false);
						
						// UPDATE AMOUNT FIELD =================================================================================== //
						Inventory bag = SaveGameManager.instance.bag;
						_label 	= labelSellAmount.Value.GetComponent<UILabel>();
						// The amount label starts back at "1" each time. The confirm FSM gets the
						// bag's current stock and the unit sell price so it can check and price
						// the sale.
						_label.text = "1";
						int currentStock = bag.GetAmount(itemManager.FsmVariables.GetFsmInt("nEquipmentId").Value);
						confirmSellFSM.FsmVariables.GetFsmInt("nStock").Value = currentStock;
						confirmSellFSM.FsmVariables.GetFsmInt("nSellPrice").Value = sell;
					}
					
					// ICON ================================================================================================== //
					spriteName = "item-" + itemManager.FsmVariables.GetFsmInt("nEquipmentId").Value.ToString("000");
					UISprite iconSprite 	= sprIcon.Value.transform.GetComponent<UISprite>();
					iconSprite.spriteName = spriteName;
					UISprite confirmIconSprite = sprConfirmIcon.Value.transform.GetComponent<UISprite>();
					// The confirm icon uses the confirm FSM's nSellId when it is above 0.
					// Otherwise it shows the same icon as the detail panel.
					int confirmId = confirmSellFSM.FsmVariables.GetFsmInt("nSellId").Value;
					if(confirmId > 0){
						spriteName = "item-" + confirmId.ToString("000");
					}
					confirmIconSprite.spriteName = spriteName;
				}
			}
		}
	}
}
