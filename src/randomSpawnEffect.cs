/*
 * Shows and hides effectA in a random rhythm. Start hides it, sets a random local offset, and
 * draws how long to wait hidden and how long to stay shown. In Update, countAction 0 is the hidden
 * phase and ends after randomValue seconds. countAction 1 is the shown phase and ends after
 * playableDuration, when both times are redrawn. moveAction ensures the offset is re-rolled only
 * once per shown phase.
 */
using UnityEngine;
using System.Collections.Generic;

public class randomSpawnEffect : MonoBehaviour {
	/** 時間 */
	public float timeActionA ;
	public GameObject effectA;
	/** ランダム時間 */
	public float randomMin;
	public float randomMax;
	private float randomValue;

	/** パスエフェクトの設定予定*/
	/** Xとyは開始位置から中心から左右、上下に座標が決まる*/
	public float randomPosXmin = 0;
	public float randomPosXmax = 0;
	private float randomPosX;
	public float randomPosYmin = 0;
	public float randomPosYmax = 0;
	private float randomPosY;

	/** 		パーティクル発射時間 */
	public float playableDurationMin;
	public float playableDurationMax;
	private float playableDuration;

	public float destroyTime;

	private int countAction = 0 ; //動作
	private int moveAction = 0 ; //動作
	private float totalTime = 0.0f ;
	private Vector3 localMove;
	private Transform[] childObj;
	private ParticleAnimator particalAnimatorA ;
	private Color[] colorAnimationA;
	private ParticleEmitter particalEmitterA;
	private Dictionary<string,Transform> childStr = new Dictionary<string, Transform>() ;

	// Use this for initialization
	void Start () {
		int childCount = this.gameObject.transform.childCount;
		childObj = new Transform[childCount];
		// Child names become dictionary keys, so duplicate names make Add throw.
		for(int i =0;i<childCount;i++){
			childObj[i] = this.gameObject.transform.GetChild(i);
			childStr.Add(childObj[i].name,this.gameObject.transform.GetChild(i));
		}

		effectA.SetActiveRecursively(false);

		randomPosX = Random.Range(randomPosXmin,randomPosXmax);
		randomPosY = Random.Range(randomPosYmin,randomPosYmax);
		localMove = new Vector3(randomPosX,randomPosY,0);
		effectA.gameObject.transform.localPosition = localMove;
		randomValue = Random.Range(randomMin,randomMax);
		playableDuration = Random.Range(playableDurationMin,playableDurationMax);

		moveAction = 0 ;

	}
	
	// Update is called once per frame
	void Update () {
		totalTime += Time.deltaTime ;
		if(countAction == 0){
			// Resetting moveAction during the hidden phase allows a new position next time the
			// effect shows.
			if(moveAction == 1){
				moveAction = 0;
			}
			if(effectA.gameObject.activeSelf){
				effectA.SetActiveRecursively(false);
			}
			if(totalTime >= randomValue){
				countAction = 1;
				effectA.SetActiveRecursively(true);

				totalTime = 0.0f;
			}
		}
		else if(countAction == 1){
			// All four bounds must be nonzero for a new offset; if any is 0, the effect stays
			// where Start put it. For example, X in [1,3] and Y in [-2,-1] keep it to the right of
			// and below the parent origin.
			if(moveAction == 0&&randomPosXmin!=0&&randomPosXmax!=0&&randomPosYmin!=0&&randomPosYmax!=0){
				randomPosX = Random.Range(randomPosXmin,randomPosXmax);
				randomPosY = Random.Range(randomPosYmin,randomPosYmax);
				localMove = new Vector3(randomPosX,randomPosY,0);
				effectA.gameObject.transform.localPosition = localMove;
				moveAction = 1;
			}
			if(!effectA.gameObject.activeSelf){
				effectA.SetActiveRecursively(true);
			}
			// For example, randomMin 1, randomMax 3 and a playable range of 0.5 to 0.5 give 1 to 3
			// seconds off, then half a second on.
			if(totalTime >= playableDuration){
				randomValue = Random.Range(randomMin,randomMax);
				playableDuration = Random.Range(playableDurationMin,playableDurationMax);
				totalTime = 0.0f;
				countAction = 0;
				effectA.SetActiveRecursively(false);
			}
		}

	}

	void OnDestroy()
	{
		childObj = null;
		childStr = null;
	}
}
