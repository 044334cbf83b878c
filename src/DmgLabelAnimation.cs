/*
 * Animates one pooled damage number. Awake records the start position and scale and hides the
 * label. OnEnable sets up the position and scale tweens from the critical, recover and isEnemy
 * flags, which the caller sets before activation. OnDisable restores every default and clears
 * isLock, so the label can be reused.
 */
using UnityEngine;
using System.Collections;

public class DmgLabelAnimation : MonoBehaviour {
    TweenPosition tp;
    TweenScale ts;
    Vector3 startPosition;
    Vector3 startScale;
    public bool critical = false;
    public bool recover = false;
    public UILabel uiLabel;
    /// <summary>
    /// Set by the caller while the label is in use and cleared by AnimateComplete.
    /// </summary>
    public bool isLock = false;
    public bool isEnemy = true;

    void Awake () {
        tp = GetComponent<TweenPosition>();
        ts = GetComponent<TweenScale>();
        startPosition = transform.localPosition;
        startScale = transform.localScale;
        uiLabel = GetComponent<UILabel>();
        gameObject.SetActive(false);
	}

    /// <summary>
    /// Sets up the tweens in a coroutine, which reads the flags the caller set before activation.
    /// </summary>
    void OnEnable() {
        StartCoroutine(PrepareVariable());
    }

    /// <summary>
    /// Restores the defaults: a scale tween from 1 to 0, a white gradient top, one-second
    /// durations, the enemy flag and the unlocked state.
    /// </summary>
    public void AnimateComplete() {
        gameObject.SetActive(false);
        tp.ResetToBeginning();
        ts.ResetToBeginning();
        tp.enabled = false;
        ts.enabled = false;
        transform.localPosition = startPosition;
        transform.localScale = startScale;
        critical = false;
        recover = false;
        ts.from = new Vector3(1,1,1);
        ts.to = new Vector3(0,0,0);
         uiLabel.gradientTop = new Color(1,1,1,1);
        tp.duration = 1.0f;
        ts.duration  = 1.0f;
        isEnemy = true;
        isLock = false;
    }

	void OnDisable() {
        AnimateComplete();
	}

    /// <summary>
    /// The move starts from the current position. Enemy labels drift 200 left and turn yellow when
    /// critical. Hero labels drift 100 right, magenta when critical and red otherwise. A recover
    /// label is green regardless of the other flags. Critical labels start at 1.5 scale, and the
    /// tweens start one frame later.
    /// </summary>
    IEnumerator PrepareVariable() {
        tp.from = transform.localPosition;

        if(critical) {
            ts.from = new Vector3(1.5f ,1.5f ,1);
        }
        if(isEnemy) {
            tp.to = new Vector3(-200f + transform.localPosition.x , tp.to.y , tp.to.z);
            if(critical) {
                uiLabel.gradientTop = new Color(1,1,0,1);
            }
        }
        else {
            if(critical) {
                uiLabel.gradientTop = new Color(1,0,1,1);
            }
            else {
                uiLabel.gradientTop = new Color(1,0,0,1);
            }
            tp.to = new Vector3(100f + transform.localPosition.x , tp.to.y , tp.to.z);
        }

        if(recover) {
            uiLabel.gradientTop = new Color(0,1,0,1);
        }

        yield return new WaitForEndOfFrame();
        tp.enabled = true;
        ts.enabled = true;
    }
}
