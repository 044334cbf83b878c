// Stand-in for NGUI controls: EventDelegate, UIButtonColor, UIButton, UIToggle, UICamera, UIGrid, UITable.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// A method to call: a C# callback, or a method of a MonoBehaviour found by name (as the inspector wires it),
// given the values of `parameters` (a field or property read from an object at call time).
[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    [Serializable]
    public class Parameter
    {
        public UnityEngine.Object obj;
        public string field;

        Parameter()
        {
        }

        public Parameter(UnityEngine.Object obj, string field)
        {
            this.obj = obj;
            this.field = field;
        }

        public object value
        {
            get
            {
                if (obj == null || string.IsNullOrEmpty(this.field))
                {
                    return null;
                }
                const BindingFlags f = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
                PropertyInfo p = obj.GetType().GetProperty(this.field, f);
                return p != null ? p.GetValue(obj) : obj.GetType().GetField(this.field, f).GetValue(obj);
            }
        }
    }

    public MonoBehaviour target;
    public string methodName;
    public List<Parameter> parameters = new List<Parameter>();
    readonly Callback callback;

    EventDelegate()
    {
    }

    public EventDelegate(Callback call)
    {
        callback = call;
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        this.target = target;
        this.methodName = methodName;
    }

    public void Execute()
    {
        if (callback != null)
        {
            callback();
            return;
        }
        if (target == null)
        {
            return;
        }
        foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
        {
            if (m.Name != methodName || m.GetParameters().Length != parameters.Count)
            {
                continue;
            }
            object[] args = parameters.ConvertAll(p => p.value).ToArray();
            m.Invoke(target, args);
            return;
        }
        throw new MissingMethodException(target.GetType().Name, methodName);
    }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        foreach (EventDelegate d in list.ToArray())
        {
            if (d == null)
            {
                continue;
            }
            d.Execute();
        }
    }
}

public class UIButtonColor : MonoBehaviour
{
    public enum State
    {
        Normal,
        Hover,
        Pressed,
        Disabled
    }

    public virtual void SetState(State state, bool instant)
    {
    }
}

// The engine's "OnClick" message (the host's click) runs what is wired to onClick.
public class UIButton : UIButtonColor
{
    public string normalSprite;
    public List<EventDelegate> onClick = new List<EventDelegate>();

    void OnClick()
    {
        if (!enabled)
        {
            return;
        }
        EventDelegate.Execute(onClick);
    }
}

// Checkbox / radio button. startsActive is taken as the value (silently) when first enabled and
// whenever it was changed since; setting value runs onChange.
public class UIToggle : MonoBehaviour
{
    static readonly List<UIToggle> enabledToggles = new List<UIToggle>();

    public int group;
    public bool startsActive;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    bool mValue;
    bool applied;
    bool appliedStart;

    public bool value
    {
        get { return mValue; }
        set { Set(value, true); }
    }

    void OnEnable()
    {
        enabledToggles.Add(this);
        if (applied && appliedStart == startsActive)
        {
            return;
        }
        applied = true;
        appliedStart = startsActive;
        Set(startsActive, false);
    }

    void OnDisable()
    {
        enabledToggles.Remove(this);
    }

    void OnClick()
    {
        if (enabled && (group == 0 || !mValue))
        {
            value = !mValue;
        }
    }

    void Set(bool state, bool notify)
    {
        if (mValue == state)
        {
            return;
        }
        mValue = state;
        if (state && group != 0)
        {
            foreach (UIToggle t in enabledToggles.ToArray())
            {
                if (t != this && t.group == group)
                {
                    t.Set(false, notify);
                }
            }
        }
        if (!notify)
        {
            return;
        }
        EventDelegate.Execute(onChange);
    }
}

// The host raises onClick for each click, with the clicked object.
public class UICamera : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public static VoidDelegate onClick;
}

// UIGrid and UITable lay out their active children on Start and when repositionNow is set.
public abstract class UIWidgetContainer : MonoBehaviour
{
    public bool repositionNow;

    void Start()
    {
        Reposition();
    }

    void Update()
    {
        if (!repositionNow)
        {
            return;
        }
        repositionNow = false;
        Reposition();
    }

    public abstract void Reposition();
}

// Lays out the active children in order on one line: a row cellWidth apart, or (Vertical) a column
// cellHeight apart.
public class UIGrid : UIWidgetContainer
{
    public enum Arrangement
    {
        Horizontal,
        Vertical
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public float cellWidth = 200f;
    public float cellHeight = 200f;

    public override void Reposition()
    {
        int i = 0;
        foreach (Transform t in transform)
        {
            if (!t.gameObject.activeSelf)
            {
                continue;
            }
            bool h = arrangement == Arrangement.Horizontal;
            t.localPosition = new Vector3(h ? i * cellWidth : 0f, h ? 0f : -i * cellHeight, t.localPosition.z);
            i++;
        }
    }
}

// Lays out the active children in rows of `columns` (0: one row); each column is as wide and each row
// as high as its largest widget.
public class UITable : UIWidgetContainer
{
    public int columns;

    public override void Reposition()
    {
        var cells = new List<Transform>();
        foreach (Transform t in transform)
        {
            if (t.gameObject.activeSelf)
            {
                cells.Add(t);
            }
        }
        int cols = columns > 0 ? columns : Math.Max(cells.Count, 1);
        var colWidth = new float[cols];
        var rowHeight = new float[(cells.Count + cols - 1) / cols];
        for (int i = 0; i < cells.Count; i++)
        {
            UIWidget w = cells[i].GetComponent<UIWidget>();
            if (w == null)
            {
                continue;
            }
            colWidth[i % cols] = Math.Max(colWidth[i % cols], w.width * cells[i].localScale.x);
            rowHeight[i / cols] = Math.Max(rowHeight[i / cols], w.height * cells[i].localScale.y);
        }
        for (int i = 0; i < cells.Count; i++)
        {
            float x = 0f;
            float y = 0f;
            for (int c = 0; c < i % cols; c++)
            {
                x += colWidth[c];
            }
            for (int r = 0; r < i / cols; r++)
            {
                y += rowHeight[r];
            }
            cells[i].localPosition = new Vector3(x, -y, cells[i].localPosition.z);
        }
    }
}
