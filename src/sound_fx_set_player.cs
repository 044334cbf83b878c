/*
 * Offers five optional sound slots; in Start each slot whose flag is set passes its name, volume,
 * delay and start time to AudioController, and unset slots are skipped.
 */
using UnityEngine;

public class sound_fx_set_player : MonoBehaviour {

	/// <summary>
	/// A slot's fields are read only when its flag is true, so an unchecked slot's name and values
	/// can stay unset.
	/// </summary>
	public bool sf_slot00 = false;
	public string sfName00;

	public float delay00 = 0f;
	public float volume00;
	public float startTime00 = 0f;
	
	public bool sf_slot01 = false;
	public string sfName01;

	public float delay01 = 0f;
	public float volume01;
	public float startTime01 = 0f;

	public bool sf_slot02 = false;
	public string sfName02;

	public float delay02 = 0f;
	public float volume02;
	public float startTime02 = 0f;
	public float waitTimeEnable02 = 0f;
	
	public bool sf_slot03 = false;
	public string sfName03;

	public float delay03 = 0f;
	public float volume03;
	public float startTime03 = 0f;

	public bool sf_slot04 = false;
	public string sfName04;
	
	public float delay04 = 0f;
	public float volume04;
	public float startTime04 = 0f;

	public float volume_music_return = 1f;
	public float volume_music_down = 0.0f;
	public float volume_music_return_time;

	private int count_action = 0;
	private float totalTime = 0;

	void Start () {
		if(sf_slot00){
			// Slots are independent: any number, from none to all five, can play, each requested
			// in this same frame.
			AudioController.Play(sfName00,volume00,delay00,startTime00);
		}
		if(sf_slot01){
			AudioController.Play(sfName01,volume01,delay01,startTime01);
		}
		if(sf_slot02){
			AudioController.Play(sfName02,volume02,delay02,startTime02);
		}
		if(sf_slot03){
			AudioController.Play(sfName03,volume03,delay03,startTime03);
		}
		if(sf_slot04){
			AudioController.Play(sfName04,volume04,delay04,startTime04);
		}
	}
	// Update is called once per frame
	void Update () {
	}

}
