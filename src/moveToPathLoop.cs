/*
 * Starts a path tween for each listed object. Start puts each object at its begin position and
 * launches one coroutine per index. At the end of that frame, the coroutine hands the object to
 * iTween to follow the shared positionAnimationGameObjectList path. Each object uses its own time
 * and delay from the parallel arrays, which must be at least as long as getGameObjectList.
 * countAction is 1 once any tween is launched and goes back to 0 when a tween completes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class moveToPathLoop : MonoBehaviour {
	/** 時間 */
	public float timeActionA ;
	public float delayEnable ;
	public float destroyTime;
	public GameObject[] getGameObjectList ; 
	public float[] delayGameObjectList;
	public bool[] positionEnableObjectList;
	public Vector3[] positionBeginGameObjectList;
	public Vector3[] positionAnimationGameObjectList;
	public float[] timeAnimationGameObjectList;
	public string[] cureAnimationGameObjectList;

	public int countAction = 0 ; //動作

	private float totalTime = 0.0f ;
	private Transform[] childObj;
	private int childCount ; 
	private ParticleEmitter particalEmitterA;
	private Dictionary<string,Transform> childStr = new Dictionary<string, Transform>() ;

	// Use this for initialization
	void Start () {
		childCount = getGameObjectList.Length;
		for(int i=0;i<childCount;i++){
			//位置情処理
			getGameObjectList[i].gameObject.transform.localPosition = positionBeginGameObjectList[i];
			// i is passed by value, so each coroutine keeps its own index even though the loop
			// goes on.
			StartCoroutine(waitStartLine(i));
			countAction = 1;
		}
	}

	IEnumerator waitStartLine(int i){
		// Waiting for the frame end starts the tween after Start has placed every object at its
		// begin position.
		yield return new WaitForEndOfFrame();
		// The x and y keys are the first path point, and every object follows the same path with
		// linear easing. When a tween completes, iTween calls loopAniTween on this GameObject.
		iTween.MoveTo(getGameObjectList[i],iTween.Hash("x", positionAnimationGameObjectList[0].x,"y",positionAnimationGameObjectList[0].y,"path",positionAnimationGameObjectList,"movetopath",true,"islocal",true,"time",timeAnimationGameObjectList[i],"delay", delayGameObjectList[i],"oncomplete","loopAniTween","oncompletetarget",this.gameObject,"easetype",iTween.EaseType.linear));
	}

	// Update is called once per frame
	void Update () {
		totalTime += Time.deltaTime;

	}

	private void loopAniTween(){
		// Only clears the flag; no new tween is started here.
		countAction = 0;
	}

	void OnDestroy()
	{
		childObj = null;
		childStr = null;
	}



}
