/*
 * Plays one named sound through AudioController once, in Start, with the configured volume, delay
 * and start time.
 */
using UnityEngine;

public class sound_fx_play : MonoBehaviour {

	public string soundName = "w_attack";
    public float delay = 0f;
	public float volume;
	public float startTime = 0f;
    private AudioObject AudioObj01;
    private AudioItem a01;

	void Start () {
		AudioController.Play(soundName,volume,delay,startTime);
	}
	// Update is called once per frame
	void Update () {
	}

}
