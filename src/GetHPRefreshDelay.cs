/*
 * Sets delay to the HP generator's period and writes into countdownString how many minutes remain
 * until the owner's character is back to full HP, counting bonus_hp toward the maximum. At full HP
 * or above, the string is empty.
 */
using UnityEngine;
using HutongGames.PlayMaker;

[ActionCategory("VV")]
public class GetHPRefreshDelay : FsmStateAction {
	public FsmOwnerDefault gameObject;
	public FsmFloat delay;
	public FsmString countdownString;
	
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
		GameObject go 				= Fsm.GetOwnerDefaultTarget(gameObject);
		PlayMakerFSM characterBase 	= ActionHelpers.GetGameObjectFsm(go, "FSM");
		
		CharacterManager charMan = SaveGameManager.instance.characterList;
		JSONObject character = null;
		charMan.GetCharacterData(characterBase.FsmVariables.GetFsmInt("nCharacterId").Value,out character);
		// GET DATA from GENERATOR =================================================================================== //
		delay.Value = HPGenerator.instance.periodInSeconds;
		// The recover rate is turned into percent of max HP gained per period.
		float rate = HPGenerator.instance.periodRecoverRate * 100.0f;
		int hpmax = int.Parse(character["hp_max"].ToString()) + int.Parse(character["bonus_hp"].ToString());
		Debug.Log("HP: " + character["hp"]);
		Debug.Log("HP MAX: " + character["hp_max"]);
		Debug.Log("HP BONUS: " + character["bonus_hp"]);
		// hp is parsed as a float and then cut down to an int, so stored fractional HP is
		// accepted.
		int chp = (int)float.Parse(character["hp"].ToString());
		if(chp < hpmax)
		{
			float hpPercent = (((float)chp/(float)hpmax)*100.0f);
			float remaining = 100.0f - hpPercent;
			// Remaining percent divided by percent per period gives the number of periods, and
			// each period lasts delay/60 minutes. For example, a 300 s period at rate 0.05 with hp
			// 50 of 100 gives 5 × (50/5) = 50 mins.
			float countdown = (delay.Value/60.0f) * (remaining/rate);
			
			countdownString.Value = "(max. in " + countdown.ToString("0") + " mins.)";	
		}
		else{
			countdownString.Value = string.Empty;
		}
	}
}
