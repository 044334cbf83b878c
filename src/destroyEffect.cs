/*
 * Removes its game object on a timer: once elapsed time reaches timeActionA, it schedules
 * destruction destroyTime seconds later, so values of 0.5 and 2 remove it about 2.5 seconds after
 * start.
 */
using UnityEngine;
using System.Collections.Generic;

public class destroyEffect : MonoBehaviour {

	Dictionary<string, Transform> childStr = new Dictionary<string, Transform>();	
	Transform[] childObj;
	public float timeActionA = 0;
	public float destroyTime = 0;
	
	
	private int countAction = 0;
	private float totalTime = 0;

	ParticleAnimator particalAnimatorA;
	Color[] colorAnimationA;
	ParticleEmitter particalEmitterA;
	
	
	void Start () {
		int limit= gameObject.transform.childCount;
		childObj = new Transform[limit];
		for(int i=0;i<limit;i++){
			childObj[i] = gameObject.transform.GetChild(i);
			// Dictionary.Add throws if two direct children share a name.
			childStr.Add(childObj[i].name, gameObject.transform.GetChild(i));
		}
	}
	
	// Update is called once per frame
	void Update () {
		totalTime+=Time.deltaTime;
		
		if ( totalTime>=timeActionA && countAction == 0){
			Destroy(gameObject,destroyTime);
			// Raising countAction stops Destroy from being scheduled again on later frames.
			countAction++;
		}
	}
	
	void OnDestroy(){
		childObj= null;
		childStr = null;
	}

}
