/*
 * Plays a UI 2D sprite animation each time the object is enabled and hides the object when the
 * animation stops. On finish, OnFinished rewinds the animation, deactivates the object, and
 * disables and rewinds any TweenScale. Deactivating raises OnDisable, which runs OnFinished a
 * second time. Any exception in OnFinished is swallowed, including one from a missing animation.
 */
using UnityEngine;

public class UI2DAnimationResetter : MonoBehaviour {

    UI2DSprite self2d;
    UI2DSpriteAnimation self;
    TweenScale ts;

	void Start ()
    {
        self2d = GetComponent<UI2DSprite>();
        // The depth is fixed at 21, one above the depth UI2DSpritePoolManager gives its pooled
        // sprites.
        self2d.depth = 21;

        self = GetComponent<UI2DSpriteAnimation>();
        ts = GetComponent<TweenScale>();        
	}

    void OnEnable()
    {
        // OnEnable can run before Start on first activation, when the cached references are still
        // null, hence the checks.
        if (self != null)
        {
            self.enabled = true;
        }
        if (ts != null)
        {
            ts.enabled = true;
        }
    }

	void Update ()
    {
        if (self.isPlaying == false)
        {            
            OnFinished();
        }
    }

    void OnDisable()
    {
        OnFinished();
    }

    void OnFinished()
    {
        try
        {
            self.ResetToBeginning();
            this.gameObject.SetActive(false);
            if (ts != null )
            {        
                ts.enabled = false;
                ts.ResetToBeginning();
            }
        }
        catch
        {
            //Ignore error;
        }
    }
}
