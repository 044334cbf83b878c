// The host's game: sets the engine stand-in up, registers the scenes and prefabs, and drives them (click, toggle, wait, show).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public static class Game
{
	public const string Title = "S00 - Title";
	public const string Menu = "S02 - MainMenu";
	public const string Preload = "S03 - Preload Battle";
	public const string Story = "S04 - Story";

	public static string Scene
	{
		get { return EngineHost.ActiveScene; }
	}

	// Sets paths, registers Resources/, the scenes and the prefabs, loads the title and runs until the menu is up.
	public static void Setup(string dataDir)
	{
		EngineHost.Reset();
		ClearStatics();
		Directory.CreateDirectory(dataDir);
		string bin = AppContext.BaseDirectory;
		EngineHost.SetPaths(Path.GetFullPath(dataDir), Path.Combine(bin, "StreamingAssets"));
		RegisterResources(Path.Combine(bin, "Resources"));
		EngineHost.RegisterScene(Title, Scenes.BuildTitle);
		EngineHost.RegisterScene(Menu, Scenes.BuildMenu);
		EngineHost.RegisterScene(Preload, Scenes.BuildPreload);
		EngineHost.RegisterScene(Story, Scenes.BuildStory);
		Scenes.RegisterPrefabs();
		BattleScene.Register();
		EngineHost.LoadScene(Title);
		WaitFor(() => Scene == Menu && UIManager.Instance != null && UIManager.Instance.CurrentState != UIManager.State.None, 20f);
	}

	// Static state of the scripts that outlives a scene (a new Setup in the same process starts afresh).
	static void ClearStatics()
	{
		DBManager.instance = null;
		SaveGameManager.instance = null;
		HPGenerator.instance = null;
		UIManager.Instance = null;
		TutorialUI.Instance = null;
		BattleManager.instance = null;
		SkillManager.instance = null;
		CharacterManager.heroInfoFields = null;
		StoryManager.CallbackParam = null;
		StoryManager.SetStory(null);
		StoryManager.SetOnFinishScene(SceneConfiguration.MAIN_MENU_SCENE);
		UICamera.onClick = null;
		AudioController.StopMusic();
		AudioController.sounds.Clear();
		AudioController.categoryVolumes["FX"] = 1f;
	}

	// Every file under Resources/ becomes a TextAsset at its path without extension, e.g. "Localization".
	static void RegisterResources(string dir)
	{
		if (!Directory.Exists(dir))
		{
			return;
		}
		foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
		{
			string rel = Path.GetRelativePath(dir, file).Replace('\\', '/');
			string key = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
			EngineHost.RegisterPrefab(key, new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) });
		}
	}

	public static TextAsset Resource(string path)
	{
		return Resources.Load(path) as TextAsset;
	}

	// Runs frames until the condition holds (or the time is up); true if it holds.
	public static bool WaitFor(Func<bool> done, float maxSeconds)
	{
		for (float t = 0; t < maxSeconds; t += EngineHost.frameTime)
		{
			if (done())
			{
				return true;
			}
			EngineHost.Frame();
		}
		return done();
	}

	public static void Wait(float seconds)
	{
		EngineHost.Run(seconds);
	}

	static IEnumerable<GameObject> All(bool activeOnly)
	{
		var stack = new Stack<Transform>();
		foreach (GameObject root in EngineHost.Roots.Reverse())
		{
			stack.Push(root.transform);
		}
		while (stack.Count > 0)
		{
			Transform t = stack.Pop();
			if (activeOnly && !t.gameObject.activeInHierarchy)
			{
				continue;
			}
			yield return t.gameObject;
			for (int i = t.childCount - 1; i >= 0; i--)
			{
				stack.Push(t.GetChild(i));
			}
		}
	}

	// The active object of that name in the loaded scene (DontDestroyOnLoad roots too).
	public static GameObject Find(string name)
	{
		return All(true).FirstOrDefault(g => g.name == name);
	}

	public static bool Click(string name)
	{
		GameObject go = Find(name);
		if (go == null)
		{
			return false;
		}
		Click(go);
		return true;
	}

	// As NGUI does: UICamera.onClick, then the "OnClick" message to the object.
	public static void Click(GameObject go)
	{
		EngineHost.Dispatch(() =>
		{
			if (UICamera.onClick != null)
			{
				UICamera.onClick(go);
			}
			EngineHost.Click(go);
		});
	}

	// Sets a UIToggle as a player would: a click when it must change (running what is wired to it).
	public static bool Toggle(string name, bool on)
	{
		GameObject go = Find(name);
		UIToggle t = go != null ? go.GetComponent<UIToggle>() : null;
		if (t == null)
		{
			return false;
		}
		if (t.value != on)
		{
			Click(go);
		}
		if (t.value != on)
		{
			EngineHost.Dispatch(() => t.value = on);
		}
		return true;
	}

	static readonly Regex Markup = new Regex(@"\[(?:[0-9A-Fa-f]{6}|[0-9A-Fa-f]{8}|-|/?[bisuc]|/?sub|/?sup)\]");

	public static string Plain(string text)
	{
		return Markup.Replace(text ?? "", "").Replace("\r", "").Replace("\n", " / ").Trim();
	}

	// A party banner's submenu is behind the banner until the banner slides away.
	static bool Covered(Transform t)
	{
		for (; t != null; t = t.parent)
		{
			if (t.name.StartsWith("Submenu "))
			{
				return t.localPosition.x < 1f;
			}
		}
		return false;
	}

	// The screen as text: scene, panels with their labels, bars, toggles, icons and buttons; the fade; the music.
	public static string Show()
	{
		var sb = new StringBuilder();
		sb.Append("scene: ").Append(Scene).Append('\n');
		var buttons = new List<string>();
		var lines = new StringBuilder();
		var panels = new Stack<Transform>();
		void Flush()
		{
			if (buttons.Count > 0)
			{
				lines.Append("  buttons: ").Append(string.Join(", ", buttons)).Append('\n');
			}
			if (lines.Length > 0)
			{
				sb.Append(panels.Count == 0 ? "" : "[" + panels.Peek().name + "]\n").Append(lines);
			}
			lines.Clear();
			buttons.Clear();
		}
		void Line(GameObject go, object value)
		{
			lines.Append("  ").Append(go.name).Append(": ").Append(value).Append('\n');
		}
		foreach (GameObject go in All(true))
		{
			while (panels.Count > 0 && !go.transform.IsChildOf(panels.Peek()))
			{
				Flush();
				panels.Pop();
			}
			if (Build.Panels.Contains(go.name))
			{
				Flush();
				panels.Push(go.transform);
			}
			UILabel label = go.GetComponent<UILabel>();
			bool caption = go.name == "Label" && go.transform.parent != null && go.transform.parent.GetComponent<BoxCollider>() != null;
			if (label != null && label.enabled && !caption && Plain(label.text).Length > 0)
			{
				Line(go, Plain(label.text));
			}
			UISlider slider = go.GetComponent<UISlider>();
			if (slider != null)
			{
				Line(go, Mathf.RoundToInt(slider.value * 100) + "%");
			}
			UIToggle toggle = go.GetComponent<UIToggle>();
			if (toggle != null)
			{
				Line(go, toggle.value ? "on" : "off");
			}
			UISprite sprite = go.GetComponent<UISprite>();
			if (sprite != null && go.name.Contains("Icon"))
			{
				Line(go, sprite.alpha > 0 && !string.IsNullOrEmpty(sprite.spriteName) ? sprite.spriteName : "(empty)");
			}
			if (go.name.StartsWith("Fade") && go.GetComponent<UIWidget>() is UIWidget w && w.alpha > 0)
			{
				Line(go, Mathf.RoundToInt(w.alpha * 100) + "%");
			}
			IndicatorRenderer ind = go.GetComponent<IndicatorRenderer>();
			if (ind != null)
			{
				UISprite[] blocks = go.GetComponentsInChildren<UISprite>();
				float a = blocks.Length == 0 ? 0 : blocks.Average(b => b.alpha);
				if (a > 0)
				{
					Line(go, Mathf.RoundToInt(a * 100) + "% black");
				}
			}
			BoxCollider col = go.GetComponent<BoxCollider>();
			if (col != null && col.enabled && toggle == null && !Covered(go.transform))
			{
				buttons.Add(go.name);
			}
		}
		Flush();
		string music = AudioController.currentMusic;
		sb.Append("music: ").Append(music == null ? "none" : music + (AudioController.musicPaused ? " (paused)" : "")).Append('\n');
		var playing = AudioController.sounds.Where(o => o.IsPlaying() && o.volume > 0).Select(o => o.audioID).Distinct().ToList();
		if (playing.Count > 0)
		{
			sb.Append("sounds playing: ").Append(string.Join(", ", playing)).Append('\n');
		}
		sb.Append("sound: ").Append(AudioController.GetCategoryVolume("FX") > 0 ? "on" : "off").Append('\n');
		return sb.ToString();
	}
}
