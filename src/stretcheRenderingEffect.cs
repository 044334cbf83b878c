/*
 * Varies the velocityScale and emissionRate of the particle system on this GameObject at random
 * intervals, each on its own timer.
 */
using UnityEngine;

public class stretcheRenderingEffect : MonoBehaviour {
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
		// Intervals are drawn upward from 5 and 3 seconds to the configured maxima. For example,
		// delayRegenTimeSys 6 gives emission changes every 3 to 6 seconds.
		delayTimeRenderer = Random.Range(5.0f,delayRegenTimeRenderer);
		delayTimeSys = Random.Range(3.0f,delayRegenTimeSys);
	}
	
	// Update is called once per frame
	void Update () {
		totalTimeRenderer += Time.deltaTime ;
		totalTimeSys += Time.deltaTime ;

		// Both components are looked up once in Start and must exist on this GameObject. The timer
		// resets to 0 rather than subtracting the wait.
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
