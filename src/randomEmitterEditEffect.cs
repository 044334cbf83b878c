/*
 * Randomly varies a particle effect on the same GameObject. Two independent timers run: one
 * re-rolls the renderer's velocityScale and the other the system's emissionRate. Each fires after
 * a random wait and then draws a new wait.
 */
using UnityEngine;

public class randomEmitterEditEffect : MonoBehaviour {
	/** 時間 */
	public float timeActionA ;
	/** 速度 */
	public float velocityScaleSpeedMin ;
	public float velocityScaleSpeedMax ;
	/** 放射 */
	public float emissionRateMin ;
	public float emissionRateMax ;
	public float delayRegenTimeRenderer;
	public float delayRegenTimeSys;
	
	private ParticleSystemRenderer particleSysRendererA; 
	private ParticleSystem particleSysA; 
	private float totalTimeRenderer = 0.0f ;
	private float totalTimeSys = 0.0f ;
	private float delayTimeRenderer = 0.0f;
	private float delayTimeSys = 0.0f;


	// Use this for initialization
	void Start () {
		particleSysRendererA = this.gameObject.GetComponent<ParticleSystemRenderer>();
		particleSysA = this.gameObject.GetComponent<ParticleSystem>();
		// The renderer wait starts at 5 seconds and the system wait at 3. For example,
		// delayRegenTimeRenderer 8 gives a renderer interval between 5 and 8 seconds.
		delayTimeRenderer = Random.Range(5.0f,delayRegenTimeRenderer);
		delayTimeSys = Random.Range(3.0f,delayRegenTimeSys);
	}
	
	// Update is called once per frame
	void Update () {
		totalTimeRenderer += Time.deltaTime ;
		totalTimeSys += Time.deltaTime ;
		
		// Resetting the timer to 0 drops any overshoot past the wait, so each interval is measured
		// afresh.
		if (this.totalTimeRenderer >= delayTimeRenderer)
		{
			particleSysRendererA.velocityScale = Random.Range(velocityScaleSpeedMin,velocityScaleSpeedMax);
			delayTimeRenderer = Random.Range(5.0f,delayRegenTimeRenderer);
			totalTimeRenderer = 0.0f;
		} 
		
		if (this.totalTimeSys >= delayTimeSys)
		{
			particleSysA.emissionRate = Random.Range(emissionRateMin,emissionRateMax);
			delayTimeSys = Random.Range(3.0f,delayRegenTimeSys);
			totalTimeSys = 0.0f;
		} 
	}
}
