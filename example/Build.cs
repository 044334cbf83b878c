// Scene-building helpers of the host: make objects, widgets and buttons as the scene files would hold them.
using UnityEngine;

public static class Build
{
	// Names of the objects that `show` lists as panels (there is no UIPanel here).
	public static readonly System.Collections.Generic.HashSet<string> Panels = new System.Collections.Generic.HashSet<string>();

	public static GameObject Panel(string name, Transform parent = null, bool active = true)
	{
		Panels.Add(name);
		return Go(name, parent, active);
	}

	public static GameObject Go(string name, Transform parent = null, bool active = true)
	{
		var go = new GameObject(name);
		if (parent != null)
		{
			go.transform.SetParent(parent, false);
		}
		if (!active)
		{
			go.SetActive(false);
		}
		return go;
	}

	public static GameObject Go(string name, GameObject parent, bool active = true)
	{
		return Go(name, parent != null ? parent.transform : null, active);
	}

	public static T Add<T>(GameObject go) where T : Component
	{
		return go.AddComponent<T>();
	}

	// A new object named `name` under `parent` carrying a T.
	public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
	{
		return Go(name, parent, active).AddComponent<T>();
	}

	public static UILabel Label(Transform parent, string name, string text = "")
	{
		var l = Add<UILabel>(name, parent);
		l.text = text;
		return l;
	}

	public static UISprite Sprite(Transform parent, string name, string spriteName = "")
	{
		var s = Add<UISprite>(name, parent);
		s.spriteName = spriteName;
		return s;
	}

	public static UI2DSprite Sprite2D(Transform parent, string name, Sprite sprite = null)
	{
		var s = Add<UI2DSprite>(name, parent);
		s.sprite2D = sprite ?? BlankSprite(name);
		return s;
	}

	public static UISlider Slider(Transform parent, string name, float value = 1f)
	{
		var s = Add<UISlider>(name, parent);
		s.value = value;
		return s;
	}

	public static UIToggle Toggle(Transform parent, string name, bool value = false, int group = 0)
	{
		var go = Go(name, parent);
		go.AddComponent<BoxCollider>();
		var t = go.AddComponent<UIToggle>();
		t.group = group;
		t.startsActive = value; // NGUI takes it as the value when first enabled
		return t;
	}

	// An NGUI button: a UIButton and a BoxCollider; with a text, a child label "Label".
	public static UIButton Button(Transform parent, string name, string text = null)
	{
		var go = Go(name, parent);
		go.AddComponent<BoxCollider>();
		var b = go.AddComponent<UIButton>();
		if (text != null)
		{
			Label(go.transform, "Label", text);
		}
		return b;
	}

	// Runs `action` when the button is clicked (what the inspector would wire to UIButton.onClick).
	public static UIButton OnClick(UIButton button, System.Action action)
	{
		button.onClick.Add(new EventDelegate(() => action()));
		return button;
	}

	// A button telling `target` to run `message` when clicked (SendMessageToMono, as the scene files wire it).
	public static GameObject Send(Transform parent, string name, string text, GameObject target, string message)
	{
		var go = Button(parent, name, text).gameObject;
		var s = go.AddComponent<SendMessageToMono>();
		s.target = target;
		s.message = message;
		return go;
	}

	public static Texture2D BlankTexture()
	{
		return new Texture2D(1, 1);
	}

	public static Sprite BlankSprite(string name = "blank")
	{
		var s = UnityEngine.Sprite.Create(BlankTexture(), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f), 100f);
		s.name = name;
		return s;
	}
}
