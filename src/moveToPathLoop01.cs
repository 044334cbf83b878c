/*
 * Drives pathObject around a rectangle. Every frame it moves along its up direction at speed, and
 * angel records which side it is on. When the object passes that side's limit, angel steps
 * 0→90→180→270→0 and iTween turns it to that z angle over timeRotate seconds, so the next side
 * runs in a new direction.
 */
using UnityEngine;
using System.Collections;

public class moveToPathLoop01 : MonoBehaviour {
    public GameObject pathObject;//軌道パス
    public float height;
    public float width;
    public float speed;
    public float timeRotate;//角度旋回するの速度
    public float rangeRotate;//グラフィックス範囲外から出てくる距離を延長する
    private float angel;//回転角度
    private bool isOnRotate;
    private Vector3 moveDir = Vector3.up;
    
	IEnumerator Start () {
        // The start is offset by +width and -height from this object's local position, with z
        // forced to 0.
        pathObject.transform.localPosition = new Vector3(this.transform.localPosition.x + width,this.transform.localPosition.y - height, 0);//パスオブジェクト初期化位置
		yield return new WaitForEndOfFrame();
	}
	
	// Update is called once per frame
	void Update () {
        pathObject.transform.localPosition += pathObject.transform.up * Time.deltaTime * speed;//移動
        // angel only ever takes the four exact values assigned below, so the equality tests match.
        // For example, with height 5 and rangeRotate 1, the turn starts once y exceeds 4. At 90°
        // the up direction points along -x, so the object then heads left until x drops below
        // -width - rangeRotate.
        if (angel == 0)
        {
            if (pathObject.transform.localPosition.y > height - rangeRotate)
            {
                angel = 90;
                iTween.RotateTo(pathObject, iTween.Hash("islocal", true, "z", angel, "time", timeRotate, "easetype", iTween.EaseType.linear));
            }
        }
        else if (angel == 90)
        {
            if (pathObject.transform.localPosition.x < -width - rangeRotate)
            {
                angel = 180;
                iTween.RotateTo(pathObject, iTween.Hash("islocal", true, "z", angel, "time", timeRotate, "easetype", iTween.EaseType.linear));
            }
        }
        else if (angel == 180)
        {
            if (pathObject.transform.localPosition.y < -height - rangeRotate)
            {
                angel = 270;
                iTween.RotateTo(pathObject, iTween.Hash("islocal", true, "z", angel, "time", timeRotate, "easetype", iTween.EaseType.linear));
            }
        }
        else if (angel == 270)
        {
            if (pathObject.transform.localPosition.x > width - rangeRotate)
            {
                angel = 0;
                iTween.RotateTo(pathObject, iTween.Hash("islocal", true, "z", angel, "time", timeRotate, "easetype", iTween.EaseType.linear));
            }
        }
        
	}
}
