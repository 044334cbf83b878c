/*
 * Fires one randomly chosen child at a time with a random z rotation, a set number of times, then
 * destroys its GameObject. Start hides all children and draws the first wait, child and angle;
 * moveAction 1 marks a pending shot. Update fires the pending shot when totalTime reaches
 * playableDuration. Then, while lightingEnableTime is at least 1, it draws the next shot and
 * counts down. totalTime resets with each draw, so the destroy check measures time since the last
 * draw.
 */
using UnityEngine;
using System.Collections.Generic;

public class randomEnableLightingEffect : MonoBehaviour {
	/** 時間 */
	public float timeActionA ;

	/** ランダム時間 */
	public float randomMin;//ランダム時間最小
	public float randomMax;//ランダム時間最大
	public GameObject[] gameObjSlot;//リストのランダムビュー
	private int randomValue;//ランダムの値を保存する
	private int childCount;//子供の数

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

	public float lightingEnableTime;//発射時間
	public float destroyTime;

	private float randomRotZ;//ランダムの角度
	private int countAction = 0 ; //動作
	private int moveAction = 0 ; //動作
	private float totalTime = 0.0f ;//全部時間
	private Vector3 localMove;//座標
	private Vector3 localRot;//エフェクト角度
	private Transform[] childObj;
	private ParticleAnimator particalAnimatorA ;//アニメーション
	private Color[] colorAnimationA;//カラーアニメーション
	private ParticleEmitter particalEmitterA;//エミッター
	private Dictionary<string,Transform> childStr = new Dictionary<string, Transform>() ;//リスト

	// Use this for initialization
	void Start () {
		childCount = this.gameObject.transform.childCount;
		childObj = new Transform[childCount];
		for(int i =0;i<childCount;i++){
			childObj[i] = this.gameObject.transform.GetChild(i);//コピー
			childStr.Add(childObj[i].name,this.gameObject.transform.GetChild(i));
			childObj[i].gameObject.active = false;//初期化
		}

		moveAction = 0 ;
		playableDuration = Random.Range(playableDurationMin,playableDurationMax);//パーティクル発射時間　ランダムを影響する

		// Integer Random.Range excludes its upper bound, so the index is 0 to childCount-1 and at
		// least one child is needed. The angle is likewise 0 to 359.
		randomValue = Random.Range(0,childCount);//領域取る
		moveAction = 1;
		randomRotZ = Random.Range(0,360);//角度ランダム
		localRot = new Vector3(0,0,randomRotZ);

	}
	
	// Update is called once per frame
	void Update () {
		totalTime += Time.deltaTime ;
		if(totalTime >= playableDuration&&moveAction == 1){
			// Turning an active child off first means it is enabled afresh when reactivated.
			if(childObj[randomValue].gameObject.activeSelf){
				childObj[randomValue].gameObject.SetActiveRecursively(false);
			}
			childObj[randomValue].gameObject.transform.localEulerAngles = localRot;
			childObj[randomValue].gameObject.SetActiveRecursively(true);
			moveAction = 0; 
		}

		if(totalTime >= playableDuration&&lightingEnableTime >= 1){
			playableDuration = Random.Range(playableDurationMin,playableDurationMax);//パーティクル発射時間　ランダムを影響する
			randomValue = Random.Range(0,childCount);//領域値ゲート
			randomRotZ = Random.Range(0,360);//角度ランダム
			localRot = new Vector3(0,0,randomRotZ);
			// For example, lightingEnableTime 3 counts down 3, 2, 1 to 0, giving four shots in
			// all. After the fourth, no shot is pending and totalTime keeps growing.
			lightingEnableTime--;
			totalTime = 0.0f;
			moveAction = 1;
		}

		// countAction makes this run once; Destroy removes the GameObject destroyTime seconds
		// later.
		if(totalTime >= (timeActionA) && countAction == 0){//自己処理
			Destroy (this.gameObject, destroyTime);
			countAction++;
		}
	}

	void OnDestroy()
	{
		childObj = null;
		childStr = null;
	}
}
