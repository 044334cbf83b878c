using UnityEngine;

/// <summary>
/// Plays the "debuff" clip once at Start, from its beginning.
/// </summary>
public class sound_level_max : MonoBehaviour {

	public float delay00 = 0f;
	public float volume00;
	private float totalTime = 0;

	void Start () {
		AudioController.Play("debuff",volume00,delay00,0);
	}
	// Update is called once per frame
	void Update () {
	}

}
