using UnityEngine;



public class SetDefaultLocalText : MonoBehaviour 
{

	public string sheetName ;

	public string textCodename ;

	public Color textColor = new Color(1,1,1,1) ; 


	// Use this for initialization
	void Start () 
	{

		UILabel label = null ;

		// If no UILabel is attached, label stays null and the text assignment below throws, which
		// the catch further down swallows.
		try{
			label = GetComponent<UILabel>() ; label.color = textColor ;
		} catch {}

		try
		{

			string textValue = Language.Get ( textCodename,sheetName ) ;
			// Sheet text holding a literal backslash-n becomes a real line break.
			textValue = textValue.Replace("\\n", System.Environment.NewLine);

			if (textValue.Length>0) {
				label.text =textValue;
			} else 
			{
				Debug.LogWarning("Error on game object ( " +  transform.parent.name +":" + gameObject.name  + " )");
			}
		} catch {

		}

	}
	
}
