/*
 * Requests five sounds from AudioController when it starts, four of one clip and one of another,
 * each with its own volume and delay.
 */
using UnityEngine;

public class sound_fx_boss_death : MonoBehaviour {

	public float delay00 = 0f;
	public float delay01 = 0f;
	public float delay02 = 0f;
	public float delay03 = 0f;
	public float delay04 = 0f;
	public float volume00;
	public float volume01;
	public float volume02;
	public float volume03;
	public float volume04;
	public float volume_music_return = 1f;
	public float volume_music_down = 0.0f;
	public float volume_music_return_time;

	private int count_action = 0;
	private float totalTime = 0;

	void Start () {
		// All five are requested in this single Start call, so any spacing between them comes from
		// the delay values passed.
		AudioController.Play("Boss_Boom1",volume00,delay00,0);
		AudioController.Play("Boss_Boom1",volume01,delay01,0);
		AudioController.Play("Boss_Boom1",volume02,delay02,0);
		AudioController.Play("Boss_Boom1",volume03,delay03,0);
		AudioController.Play("Boss_Boom2",volume04,delay04,0);
	}
	// Update is called once per frame
	void Update () {
	}

}
