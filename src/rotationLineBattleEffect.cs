/*
 * Staggers a set of objects into view once delayEnable seconds have passed. It chooses the top or
 * bottom settings by whether this object sits above or below its hierarchy root in world y. Each
 * object uses the same index in the parallel arrays, which must be at least as long as
 * getGameObjectList. Per object, it may pin a start position every frame, switches the object on
 * after its own delay, and starts one iTween z rotation, recorded in jobDone.
 */
using UnityEngine;
using System.Collections.Generic;

public class rotationLineBattleEffect : MonoBehaviour {
	/** 時間 */
	public float timeActionA ;
	public float delayEnable ;
	public float destroyTime;
	public GameObject[] getGameObjectList ; 
	public float[] delayGameObjectList;
	public bool[] positionEnableObjectList;
	public Vector3[] positionBeginGameObjectList;
	public Vector3[] positionEndGameObjectList;
	public Vector3[] positionBeginBotGameObjectList;
	public Vector3[] positionEndBotGameObjectList;
	public float[] positionTimeObjectList;
	public bool[] rotationEnableObjectList;
	public Vector3[] rotationZBeginGameObjectList;
	public Vector3[] rotationZEndObjectList;
	public Vector3[] rotationZBeginBotGameObjectList;
	public Vector3[] rotationZEndBotObjectList;
	public float[] rotationTimeObjectList;
	public string[] rotationCureAniObjectList;
	public float[] rotationDelayObjectList;
	public float battle_posX ;
	public float battle_posY ;
	public bool[] jobDone;

	private int countAction = 0 ; //動作
	private float totalTime = 0.0f ;
	private Transform[] childObj;
	private int childCount ; 
	private ParticleAnimator particalAnimatorA ;
	private Color[] colorAnimationA;
	private Vector3 positionSet ;
	private Vector3 localMove ;
	private Vector3 newLocalMove;
	private ParticleEmitter particalEmitterA;
	private Dictionary<string,Transform> childStr = new Dictionary<string, Transform>() ;

	// Use this for initialization
	void Start () {
		childCount = getGameObjectList.Length;
		for(int i=0;i<childCount;i++){
			// All objects start hidden; Update turns them on.
			getGameObjectList[i].gameObject.SetActiveRecursively(false);
		}
	}
	
	// Update is called once per frame
	void Update () {
		totalTime += Time.deltaTime;
		if(totalTime >= delayEnable){
			childCount = getGameObjectList.Length;
			childObj = new Transform[childCount];
			for(int i=0;i<childCount;i++){
				//		position
				if(this.gameObject.transform.position.y > this.gameObject.transform.root.position.y){
					if(positionEnableObjectList[i]==true){
						// This is set every frame while enabled, so the object stays pinned to the
						// begin position.
						getGameObjectList[i].gameObject.transform.localPosition = positionBeginGameObjectList[i];
					}
					if(!getGameObjectList[i].gameObject.activeSelf){
						// The delay counts from the same start as delayEnable. For example,
						// delayEnable 0.5 with a delay of 1.2 turns the object on at 1.2 s, while
						// any delay under 0.5 turns it on at 0.5 s.
						if(totalTime >= delayGameObjectList[i]){
							getGameObjectList[i].gameObject.SetActiveRecursively(true);
						}
					}
					
					//		rotationZ
					if(rotationEnableObjectList[i]==true&&jobDone[i]!=true){
						getGameObjectList[i].gameObject.transform.eulerAngles = rotationZBeginGameObjectList[i];
						iTween.RotateTo(getGameObjectList[i],iTween.Hash("z",rotationZEndObjectList[i].z,"islocal",true,"delay" ,rotationDelayObjectList[i],"time",rotationTimeObjectList[i],"easetype",rotationCureAniObjectList[i]));
						jobDone[i] = true;
					}
					
				}else if(this.gameObject.transform.position.y < this.gameObject.transform.root.position.y){
					// The bottom branch repeats the same steps using the Bot arrays.
					if(positionEnableObjectList[i]==true){
						getGameObjectList[i].gameObject.transform.localPosition = positionBeginBotGameObjectList[i];
					}
					if(!getGameObjectList[i].gameObject.activeSelf){
						if(totalTime >= delayGameObjectList[i]){
							getGameObjectList[i].gameObject.SetActiveRecursively(true);
						}
					}
					
					//		rotationZ
					if(rotationEnableObjectList[i]==true&&jobDone[i]!=true){
						getGameObjectList[i].gameObject.transform.eulerAngles = rotationZBeginBotGameObjectList[i];
						iTween.RotateTo(getGameObjectList[i],iTween.Hash("z",rotationZEndBotObjectList[i].z,"islocal",true,"delay" ,rotationDelayObjectList[i],"time",rotationTimeObjectList[i],"easetype",rotationCureAniObjectList[i]));
						jobDone[i] = true;
					}
				}
				
				
				
				
			}
		}
		
	}
	void OnDestroy()
	{
		childObj = null;
		childStr = null;
	}
}
