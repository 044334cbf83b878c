// Stand-in for iTween: MoveTo, ShakePosition and RotateTo as a component on the target that animates
// over "time" after "delay" with an easing, then sends "oncomplete" (to "oncompletetarget" or the target).
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear,
        easeOutExpo,
        easeOutBounce
    }

    string kind;
    Hashtable args;
    float time;
    float delay;
    float waited;
    float elapsed;
    EaseType ease;
    bool local;
    bool running;
    Vector3 start;
    Vector3 end;
    Vector3[] path;

    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            h[args[i]] = args[i + 1];
        }
        return h;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "move");
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "rotate");
    }

    public static void ShakePosition(GameObject target, Hashtable args)
    {
        Launch(target, args, "shake");
    }

    // A new tween of a kind replaces the one of that kind already running on the target.
    static void Launch(GameObject target, Hashtable raw, string kind)
    {
        var a = new Hashtable();
        foreach (DictionaryEntry e in raw)
        {
            a[e.Key.ToString().ToLowerInvariant()] = e.Value;
        }
        foreach (iTween old in target.GetComponents<iTween>())
        {
            if (old.kind == kind)
            {
                old.kind = null;
                Destroy(old);
            }
        }
        iTween t = target.AddComponent<iTween>();
        t.kind = kind;
        t.args = a;
        // Only "time" sets the duration; a "speed" key, which real iTween accepts in place of
        // time, is ignored, and so is "looptype", so every tween here runs once.
        t.time = a.ContainsKey("time") ? Convert.ToSingle(a["time"]) : 1f;
        t.delay = a.ContainsKey("delay") ? Convert.ToSingle(a["delay"]) : 0f;
        t.local = a.ContainsKey("islocal") && (bool)a["islocal"];
        object easing = a["easetype"];
        EaseType parsed;
        t.ease = easing is EaseType ? (EaseType)easing
            : easing == null ? (kind == "shake" ? EaseType.linear : EaseType.easeOutExpo)
            : Enum.TryParse(easing.ToString(), true, out parsed) ? parsed : EaseType.linear;
    }

    Vector3 Position
    {
        get { return local ? transform.localPosition : transform.position; }
        set
        {
            if (local)
            {
                transform.localPosition = value;
            }
            else
            {
                transform.position = value;
            }
        }
    }

    Vector3 Euler
    {
        get { return local ? transform.localEulerAngles : transform.eulerAngles; }
        set
        {
            if (local)
            {
                transform.localEulerAngles = value;
            }
            else
            {
                transform.eulerAngles = value;
            }
        }
    }

    Vector3 Axes(Vector3 v)
    {
        if (args.ContainsKey("x"))
        {
            v.x = Convert.ToSingle(args["x"]);
        }
        if (args.ContainsKey("y"))
        {
            v.y = Convert.ToSingle(args["y"]);
        }
        if (args.ContainsKey("z"))
        {
            v.z = Convert.ToSingle(args["z"]);
        }
        return v;
    }

    void Begin()
    {
        if (kind == "rotate")
        {
            start = Euler;
            // The end rotation comes only from x, y and z; a "rotation" argument, which real
            // iTween's RotateTo accepts as a Vector3 or Transform, is ignored here.
            end = Axes(start);
            return;
        }
        start = Position;
        if (kind == "shake")
        {
            end = Axes(Vector3.zero);
            return;
        }
        var points = args["path"] as Vector3[];
        if (points != null && points.Length > 0)
        {
            bool moveToPath = !args.ContainsKey("movetopath") || (bool)args["movetopath"];
            path = new Vector3[points.Length + (moveToPath ? 1 : 0)];
            if (moveToPath)
            {
                path[0] = start;
            }
            points.CopyTo(path, moveToPath ? 1 : 0);
            return;
        }
        object p = args["position"];
        // Only a Vector3 "position" is used; a Transform, which real iTween also accepts, is
        // ignored and the move ends at its start unless x, y or z are given.
        end = Axes(p is Vector3 ? (Vector3)p : start);
    }

    void Update()
    {
        if (kind == null)
        {
            return;
        }
        float dt = Time.deltaTime;
        if (waited < delay)
        {
            waited += dt;
            if (waited < delay)
            {
                return;
            }
            dt = waited - delay;
        }
        if (!running)
        {
            running = true;
            Begin();
        }
        elapsed += dt;
        float p = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
        Apply(p);
        if (p < 1f)
        {
            return;
        }
        string method = args["oncomplete"] as string;
        kind = null;
        Destroy(this);
        if (method == null)
        {
            return;
        }
        GameObject receiver = args["oncompletetarget"] as GameObject ?? gameObject;
        receiver.SendMessage(method, args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
    }

    void Apply(float p)
    {
        float e = Ease(ease, p);
        if (kind == "shake")
        {
            float fade = 1f - p;
            Position = p >= 1f ? start : start + new Vector3(
                UnityEngine.Random.Range(-end.x, end.x) * fade, UnityEngine.Random.Range(-end.y, end.y) * fade, UnityEngine.Random.Range(-end.z, end.z) * fade);
        }
        else if (kind == "rotate")
        {
            Euler = new Vector3(LerpAngle(start.x, end.x, e), LerpAngle(start.y, end.y, e), LerpAngle(start.z, end.z, e));
        }
        else if (path != null)
        {
            Position = PathPoint(e);
        }
        else
        {
            Position = start + (end - start) * e;
        }
    }

    // The point at fraction f of the path's length, walking its straight segments.
    Vector3 PathPoint(float f)
    {
        float total = 0f;
        for (int i = 1; i < path.Length; i++)
        {
            total += (path[i] - path[i - 1]).magnitude;
        }
        float left = f * total;
        for (int i = 1; i < path.Length; i++)
        {
            float seg = (path[i] - path[i - 1]).magnitude;
            if (left <= seg && seg > 0f)
            {
                return path[i - 1] + (path[i] - path[i - 1]) * (left / seg);
            }
            left -= seg;
        }
        return path[path.Length - 1];
    }

    static float LerpAngle(float a, float b, float t)
    {
        float d = ((b - a) % 360f + 540f) % 360f - 180f;
        return a + d * t;
    }

    static float Ease(EaseType type, float t)
    {
        switch (type)
        {
            case EaseType.easeOutExpo:
                return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
            case EaseType.easeOutBounce:
                if (t < 1f / 2.75f)
                {
                    return 7.5625f * t * t;
                }
                if (t < 2f / 2.75f)
                {
                    t -= 1.5f / 2.75f;
                    return 7.5625f * t * t + 0.75f;
                }
                if (t < 2.5f / 2.75f)
                {
                    t -= 2.25f / 2.75f;
                    return 7.5625f * t * t + 0.9375f;
                }
                t -= 2.625f / 2.75f;
                return 7.5625f * t * t + 0.984375f;
            default:
                return t;
        }
    }
}
