/*
 * Hides each listed object in Start, then after delayEnable seconds activates each one once
 * elapsed time reaches its own entry in delayGameObjectList.
 */
using UnityEngine;
using System.Collections.Generic;

public class enableTimeEffect : MonoBehaviour {

	Dictionary<string, Transform> childStr = new Dictionary<string, Transform>();	
	Transform[] childObj;
	public float timeActionA = 0;
	public float delayEnable = 0;
	public float destroyTime = 0;
	/// <summary>
	/// Matched by index to getGameObjectList and compared against total elapsed time, so it needs
	/// an entry for each object.
	/// </summary>
	public float[] delayGameObjectList;
	
	private int countAction = 0;
	private float totalTime = 0;

	ParticleAnimator particalAnimatorA;
	Color[] colorAnimationA;
	ParticleEmitter particalEmitterA;
	
	public GameObject[] getGameObjectList;
	
	int childCount = 0;
	
	
	void Start () {
		childCount= getGameObjectList.Length;
		for(int i=0;i<childCount;i++){
			getGameObjectList[i].gameObject.SetActiveRecursively(false);
		}
	}
	
	// Update is called once per frame
	void Update () {
		totalTime+=Time.deltaTime;
		
		if ( totalTime >= delayEnable){
			childCount= getGameObjectList.Length;
			childObj = new Transform[childCount];
			for(int i=0;i<childCount;i++){
				// Only objects still inactive are tested; for example, delayEnable 1 and an entry
				// of 0.5 activate that object at 1 second.
				if(getGameObjectList[i].gameObject.activeSelf==false)
					if(totalTime >= delayGameObjectList[i]){
					getGameObjectList[i].gameObject.SetActiveRecursively(true);
				}
			}
		}
	}

	void OnDestroy (){
		childObj = null;
		childStr = null;
	}
}
