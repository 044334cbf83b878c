/// <summary>
/// Stores item counts as a JSON array of objects with "item_id" and "item_amount" fields. Lookups
/// scan the array in order and use the first entry whose id matches, and a missing id reads as 0.
/// Modify clamps the new amount to 0..MAXIMUM and appends an entry for an unknown id. CreateNewKind
/// appends without checking for an existing entry.
/// </summary>
public class Inventory{
	public const int MAXIMUM = 99;

	public Inventory(JSONObject input){
		this.SetRaw (input);
	}

	private JSONObject rawData;
	public JSONObject data{ get { return rawData; } }
	public void SetRaw(JSONObject input){
		if (input == null)
			rawData = new JSONObject (JSONObject.Type.ARRAY);
		else
			rawData = input;
	}

	public int GetAmount(int itemId){
		JSONObject itemJson = null;
		this.findItemJson (itemId, out itemJson);
		return itemJson == null ? 0 : (int)itemJson ["item_amount"].n;
	}

	public void Modify(int itemId, int marginal){
		JSONObject itemJson = null;
		this.findItemJson (itemId, out itemJson);
		if (itemJson == null)
			this.CreateNewKind (itemId, UnityEngine.Mathf.Clamp (marginal, 0, MAXIMUM));
		else
			itemJson ["item_amount"].n = UnityEngine.Mathf.Clamp (itemJson ["item_amount"].n + marginal, 0, MAXIMUM);
	}

	public void CreateNewKind(int itemId, int amount){
		JSONObject newKindJson = new JSONObject (JSONObject.Type.OBJECT);
		newKindJson.AddField ("item_id", itemId);
		newKindJson.AddField ("item_amount", amount);
		rawData.Add (newKindJson);
	}

	public void findItemJson(int itemId, out JSONObject output){
		output = null;
		for (int i = 0; i < rawData.Count; i++) {
			if (rawData [i] ["item_id"].n == itemId) {
				output = rawData [i];
				return;
			}
		}
	}
}
