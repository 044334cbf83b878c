/*
 * Blinks effectA on and off at random. Start hides it, places it at a random offset, and draws a
 * hidden wait and a shown duration. Update runs a two-state cycle on countAction. State 0 keeps
 * the effect hidden until randomValue seconds pass; state 1 keeps it shown until playableDuration
 * passes, then redraws both times. moveAction lets the shown state pick a fresh offset once per
 * cycle.
 */
using UnityEngine;
using System.Collections.Generic;

public class randomEnableEffect : MonoBehaviour {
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
		// Dictionary.Add throws if two children share a name.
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
			// Clearing moveAction while hidden lets the next shown phase re-roll the position.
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
			// Repositions only when all four bounds are nonzero, so any bound left at 0 keeps the
			// Start position. For example, X in [-2,2] and Y in [-1,1] place the effect anywhere
			// in a 4 by 2 area of local space.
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
			// For example, randomMin 2, randomMax 4 and both playable bounds 1 give 2 to 4 seconds
			// hidden, then 1 second shown.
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
