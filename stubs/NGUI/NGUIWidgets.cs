// Stand-in for NGUI widgets: UIWidget, UISprite, UILabel, UI2DSprite, UI2DSpriteAnimation, AnimatedColor, UISlider, NGUIText.
using System;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int depth;
    public int width = 100;
    public int height = 100;

    public float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }
}

public class UISprite : UIWidget
{
    public string spriteName;
}

public class UI2DSprite : UIWidget
{
    public Sprite sprite2D;
}

public class UILabel : UIWidget
{
    public string text = "";
    public int fontSize = 16;
    public Color gradientTop = Color.white;

    // Hands this label's print settings to NGUIText before a measurement.
    public void UpdateNGUIText()
    {
        // Only fontSize is handed over in this stub; NGUI's label also passes its font, spacing,
        // size limits and its other print settings.
        NGUIText.fontSize = fontSize;
    }
}

// Measures text plainly: each character is fontSize wide, each line fontSize high.
public static class NGUIText
{
    public static int fontSize = 16;

    /// <summary>
    /// Update and Prepare do nothing in this stub; NGUI uses them to refresh its font settings and
    /// to request glyphs for the text.
    /// </summary>
    public static void Update()
    {
    }

    public static void Prepare(string text)
    {
    }

    public static Vector2 CalculatePrintedSize(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return new Vector2(0f, 0f);
        }
        string[] lines = text.Split('\n');
        int longest = 0;
        foreach (string line in lines)
        {
            longest = Math.Max(longest, line.TrimEnd('\r').Length);
        }
        return new Vector2(longest * fontSize, lines.Length * fontSize);
    }
}

public class UISlider : MonoBehaviour
{
    [SerializeField] float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set { mValue = value < 0f ? 0f : value > 1f ? 1f : value; }
    }
}

// Keeps its widget tinted with `color` every frame while enabled.
public class AnimatedColor : MonoBehaviour
{
    public Color color = Color.white;

    void LateUpdate()
    {
        UIWidget w = GetComponent<UIWidget>();
        if (w != null)
        {
            w.color = color;
        }
    }
}

// Steps the UI2DSprite on the same object through `frames` at `framesPerSecond`.
public class UI2DSpriteAnimation : MonoBehaviour
{
    public int framesPerSecond = 20;
    public Sprite[] frames;
    public bool loop = true;

    int index;
    float elapsed;
    bool active = true;

    public bool isPlaying { get { return enabled && active; } }

    public void Play()
    {
        active = true;
        Show();
    }

    public void Pause()
    {
        active = false;
    }

    public void ResetToBeginning()
    {
        active = true;
        index = 0;
        elapsed = 0f;
        Show();
    }

    void Update()
    {
        if (!active || framesPerSecond <= 0)
        {
            return;
        }
        int count = frames == null ? 0 : frames.Length;
        elapsed += Time.unscaledDeltaTime;
        float step = 1f / framesPerSecond;
        while (active && elapsed >= step)
        {
            elapsed -= step;
            if (++index < count)
            {
                continue;
            }
            if (loop && count > 0)
            {
                index = 0;
            }
            else
            {
                index = Math.Max(count - 1, 0);
                active = false;
            }
        }
        Show();
    }

    void Show()
    {
        UI2DSprite s = GetComponent<UI2DSprite>();
        if (s != null && frames != null && index < frames.Length)
        {
            s.sprite2D = frames[index];
        }
    }
}
