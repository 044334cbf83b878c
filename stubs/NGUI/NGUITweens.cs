// Stand-in for NGUI tweens: UITweener and TweenScale, TweenAlpha, TweenPosition, TweenColor, TweenOrthoSize.
using System.Collections.Generic;
using UnityEngine;

// While enabled, moves its factor from 0 to 1 (or back, when played in reverse) over `duration`
// after `delay`, sampling the value between `from` and `to`. At the end it disables itself and
// runs onFinished.
public abstract class UITweener : MonoBehaviour
{
    public float delay;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    float factor;
    float direction = 1f;
    bool started;
    float waited;

    public void ResetToBeginning()
    {
        started = false;
        factor = direction < 0f ? 1f : 0f;
        Sample(factor);
    }

    public void PlayForward()
    {
        Play(true);
    }

    public void Play(bool forward)
    {
        direction = forward ? 1f : -1f;
        enabled = true;
    }

    void OnDisable()
    {
        started = false;
    }

    void Update()
    {
        // Time here is always unscaled and the factor moves in a straight line; NGUI's tweener
        // also has an ignoreTimeScale switch, an animation curve and Loop or PingPong styles, none
        // of which this stub has.
        float dt = Time.unscaledDeltaTime;
        if (!started)
        {
            started = true;
            waited = 0f;
        }
        if (waited < delay)
        {
            waited += dt;
            if (waited < delay)
            {
                return;
            }
            dt = waited - delay;
        }
        factor += duration > 0f ? direction * dt / duration : direction;
        if (direction > 0f ? factor >= 1f : factor <= 0f)
        {
            factor = Mathf.Clamp01(factor);
            Sample(factor);
            enabled = false;
            EventDelegate.Execute(onFinished);
            return;
        }
        Sample(factor);
    }

    protected abstract void Sample(float f);

    protected static float Lerp(float a, float b, float f)
    {
        return a + (b - a) * f;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public Vector3 value
    {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }

    protected override void Sample(float f)
    {
        value = from + (to - from) * f;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Vector3 value
    {
        get { return transform.localPosition; }
        set { transform.localPosition = value; }
    }

    protected override void Sample(float f)
    {
        value = from + (to - from) * f;
    }
}

// Fades the widget on the same object.
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;
    float own = 1f;

    /// <summary>
    /// Only a UIWidget on this object is faded; with none, the value is only kept in own and shows
    /// nowhere.
    /// </summary>
    public float value
    {
        get
        {
            UIWidget w = GetComponent<UIWidget>();
            return w != null ? w.alpha : own;
        }
        set
        {
            UIWidget w = GetComponent<UIWidget>();
            if (w != null)
            {
                w.alpha = value;
            }
            else
            {
                own = value;
            }
        }
    }

    protected override void Sample(float f)
    {
        value = Lerp(from, to, f);
    }
}

// Tints the widget on the same object.
public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;
    Color own = Color.white;

    public Color value
    {
        get
        {
            UIWidget w = GetComponent<UIWidget>();
            return w != null ? w.color : own;
        }
        set
        {
            UIWidget w = GetComponent<UIWidget>();
            if (w != null)
            {
                w.color = value;
            }
            else
            {
                own = value;
            }
        }
    }

    protected override void Sample(float f)
    {
        value = new Color(Lerp(from.r, to.r, f), Lerp(from.g, to.g, f), Lerp(from.b, to.b, f), Lerp(from.a, to.a, f));
    }
}

// Zooms the Camera on the same object.
public class TweenOrthoSize : UITweener
{
    public float from = 1f;
    public float to = 1f;

    public float value
    {
        get { return GetComponent<Camera>().orthographicSize; }
        set { GetComponent<Camera>().orthographicSize = value; }
    }

    protected override void Sample(float f)
    {
        value = Lerp(from, to, f);
    }
}
