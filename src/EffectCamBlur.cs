using UnityEngine;

/// <summary>
/// This component has no behaviour of its own, because Start and Update are empty.
/// </summary>
public class EffectCamBlur : MonoBehaviour {

	// Use this for initialization
	void Start () {	
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
} 
