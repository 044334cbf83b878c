/*
 * Hides every listed object and its children in Start, then reactivates them all once delayEnable
 * seconds of frame time have passed.
 */
using UnityEngine;
using System.Collections.Generic;

public class enableEffect : MonoBehaviour {

	Dictionary<string, Transform> childStr = new Dictionary<string, Transform>();	
	Transform[] childObj;
	public float timeActionA = 0;
	public float delayEnable = 0;
	public float destroyTime = 0;
	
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
			// Each entry is dereferenced here and again in Update, so the array must contain no
			// null slots.
			getGameObjectList[i].gameObject.SetActiveRecursively(false);
		}
	}
	
	// Update is called once per frame
	void Update () {
		totalTime+=Time.deltaTime;
		
		// Past the delay this block repeats every frame, reactivating all listed objects each
		// time.
		if ( totalTime >= delayEnable){
			childCount= getGameObjectList.Length;
			childObj = new Transform[childCount];
			for(int i=0;i<childCount;i++){
				getGameObjectList[i].gameObject.SetActiveRecursively(true);
			}
		}
	}

	void OnDestroy (){
		childObj = null;
		childStr = null;
	}
}
