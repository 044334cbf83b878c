// Stand-in for the Unity engine (UnityEngine): the player loop (life cycle, coroutines, Destroy, scenes) and EngineHost, the host's API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		internal bool endOfFrame;
		internal int resumeFrame;
		internal float resumeTime;
		internal object waitOn;
	}

	static class Engine
	{
		internal static int suspend;
		internal static int assetDepth;
		internal static int frameCount;
		internal static int busy;
		internal static bool inFrame;
		internal static bool inEndOfFrame;
		internal static bool loading;
		internal static string pendingScene;
		internal static string activeScene = "";
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();

		internal static void Register(GameObject go)
		{
			objects.Add(go);
		}
		internal static List<GameObject> SceneObjects()
		{
			return objects.FindAll(g => !g.isAsset && !g.destroyed);
		}
		internal static List<GameObject> SceneRoots()
		{
			return objects.FindAll(g => !g.isAsset && !g.destroyed && g.transform.parent is null);
		}

		// ---- reflection of the message methods, cached per type and name
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static MethodInfo FindMessage(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out var m))
			{
				return m;
			}
			for (var t = type; m is null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethodDefinition)
					{
						m = mi;
						if (mi.GetParameters().Length == 0)
						{
							break;
						}
					}
				}
			}
			return methods[(type, name)] = m;
		}

		internal static object Call(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return null;
			}
		}
		static object Message(MonoBehaviour mb, string name, params object[] args)
		{
			var m = FindMessage(mb.GetType(), name);
			return m is null ? null : Call(mb, m, m.GetParameters().Length == 0 ? null : args);
		}

		// ---- life cycle: Awake for every behaviour now active in the hierarchy, then OnEnable/OnDisable where that changed
		static void Collect(GameObject go, List<MonoBehaviour> list)
		{
			foreach (var c in go.components)
			{
				if (c is MonoBehaviour mb)
				{
					list.Add(mb);
				}
			}
			foreach (var t in go.transform.children)
			{
				Collect(t.gameObject, list);
			}
		}

		internal static void Wake(IEnumerable<GameObject> roots)
		{
			if (suspend > 0)
			{
				return;
			}
			var list = new List<MonoBehaviour>();
			foreach (var go in roots)
			{
				if (!go.isAsset && !go.destroyed)
				{
					Collect(go, list);
				}
			}
			Apply(list);
		}

		internal static void Apply(List<MonoBehaviour> list)
		{
			if (suspend > 0)
			{
				return;
			}
			foreach (var mb in list)
			{
				if (!mb.awoken && !mb.destroyed && mb.go.activeInHierarchy)
				{
					mb.awoken = true;
					Message(mb, "Awake");
				}
			}
			foreach (var mb in list)
			{
				if (mb.go.isAsset)
				{
					continue;
				}
				bool want = !mb.destroyed && mb.awoken && mb.enabledField && mb.go.activeInHierarchy;
				if (want && !mb.live)
				{
					mb.live = true;
					if (!mb.started && !mb.startQueued)
					{
						mb.startQueued = true;
						startQueue.Add(mb);
					}
					Message(mb, "OnEnable");
				}
				else if (!want && mb.live)
				{
					mb.live = false;
					Message(mb, "OnDisable");
				}
				if (!mb.go.activeInHierarchy)
				{
					StopRoutines(mb);
				}
			}
		}

		// ---- destroying
		internal static void ScheduleDestroy(Object obj, float t)
		{
			destroys.Add((obj, Time.time + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed.");
				return;
			}
			if (obj is GameObject go)
			{
				var list = new List<MonoBehaviour>();
				Collect(go, list);
				var gos = go.transform.GetComponentsInChildren<Transform>(true);
				if (go.dying)
				{
					return;
				}
				go.dying = true;
				foreach (var mb in list)
				{
					if (mb.live)
					{
						mb.live = false;
						Message(mb, "OnDisable");
					}
				}
				foreach (var mb in list)
				{
					if (mb.awoken)
					{
						mb.awoken = false;
						Message(mb, "OnDestroy");
					}
				}
				go.transform.parent?.children.Remove(go.transform);
				foreach (var t in gos)
				{
					t.go.destroyed = true;
					foreach (var c in t.go.components)
					{
						Forget(c);
					}
					objects.Remove(t.go);
				}
			}
			else if (obj is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					if (mb.live)
					{
						mb.live = false;
						Message(mb, "OnDisable");
					}
					if (mb.awoken)
					{
						Message(mb, "OnDestroy");
					}
				}
				c.go.components.Remove(c);
				Forget(c);
			}
			else
			{
				obj.destroyed = true;
			}
		}

		static void Forget(Component c)
		{
			c.destroyed = true;
			if (c is MonoBehaviour mb)
			{
				mb.live = false;
				StopRoutines(mb);
			}
		}

		// ---- coroutines
		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { owner = owner, routine = routine };
			routines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopRoutines(MonoBehaviour owner)
		{
			routines.RemoveAll(c => c.owner == owner && (c.done = true));
		}

		static void Step(Coroutine c)
		{
			bool more;
			try
			{
				more = c.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (c.done)
			{
				return;
			}
			if (!more)
			{
				c.done = true;
				routines.Remove(c);
				foreach (var p in routines.ToArray())
				{
					if (p.waitOn == c && Ready(p, false))
					{
						Step(p);
					}
				}
				return;
			}
			var y = c.routine.Current;
			c.waitOn = null;
			c.endOfFrame = false;
			c.resumeTime = 0;
			c.resumeFrame = frameCount + 1;
			switch (y)
			{
				case WaitForSeconds w:
					c.resumeTime = Time.time + w.seconds;
					break;
				case WaitForEndOfFrame _:
					c.endOfFrame = true;
					c.resumeFrame = inFrame && !inEndOfFrame ? frameCount : frameCount + 1;
					break;
				case Coroutine _:
				case WWW _:
				case AsyncOperation _:
					c.waitOn = y;
					c.resumeFrame = frameCount;
					break;
				case IEnumerator e:
					c.waitOn = c.owner.go.activeInHierarchy ? StartRoutine(c.owner, e) : null;
					c.resumeFrame = frameCount;
					break;
			}
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			if (c.done || c.endOfFrame != endOfFrame || frameCount < c.resumeFrame || Time.time < c.resumeTime - 1e-4f)
			{
				return false;
			}
			switch (c.waitOn)
			{
				case Coroutine w:
					return w.done;
				case WWW w:
					return w.isDone;
				case AsyncOperation a:
					return a.isDone;
			}
			return true;
		}

		static void RunRoutines(bool endOfFrame)
		{
			foreach (var c in routines.ToArray())
			{
				if (Ready(c, endOfFrame))
				{
					Step(c);
				}
			}
		}

		// ---- one frame
		internal static void Frame()
		{
			inFrame = true;
			try
			{
				frameCount++;
				// Every frame lasts exactly EngineHost.frameTime of unscaled time here, while
				// Unity measures the real time between frames.
				Time.deltaTime = EngineHost.frameTime * Time.timeScale;
				Time.unscaledDeltaTime = EngineHost.frameTime;
				Time.time += Time.deltaTime;
				RunStarts();
				Each("Update");
				RunRoutines(false);
				Each("LateUpdate");
				inEndOfFrame = true;
				RunRoutines(true);
				inEndOfFrame = false;
				// Due destroys run after the end-of-frame coroutines here, whereas Unity finishes
				// them before rendering, and so before code waiting on WaitForEndOfFrame resumes.
				RunDueDestroys();
			}
			finally
			{
				inFrame = false;
				inEndOfFrame = false;
			}
			if (pendingScene != null)
			{
				var s = pendingScene;
				pendingScene = null;
				LoadScene(s);
			}
		}

		static void RunDueDestroys()
		{
			foreach (var d in destroys.ToArray())
			{
				if (d.time <= Time.time + 1e-4f)
				{
					destroys.Remove(d);
					if (d.obj)
					{
						DestroyNow(d.obj);
					}
				}
			}
		}

		static void RunStarts()
		{
			while (startQueue.Count > 0)
			{
				var list = startQueue.ToArray();
				startQueue.Clear();
				foreach (var mb in list)
				{
					mb.startQueued = false;
					if (!mb.live || mb.started || mb.destroyed)
					{
						continue;
					}
					mb.started = true;
					if (Message(mb, "Start") is IEnumerator e && mb.go.activeInHierarchy)
					{
						StartRoutine(mb, e);
					}
				}
			}
		}

		static readonly List<MonoBehaviour> each = new List<MonoBehaviour>();
		static void Each(string name)
		{
			each.Clear();
			foreach (var go in objects)
			{
				if (!go.isAsset)
				{
					foreach (var c in go.components)
					{
						if (c is MonoBehaviour mb && mb.live && mb.started && FindMessage(mb.GetType(), name) is not null)
						{
							each.Add(mb);
						}
					}
				}
			}
			foreach (var mb in each.ToArray())
			{
				if (mb.live)
				{
					Message(mb, name);
				}
			}
		}

		internal static void Broadcast(string name, params object[] args)
		{
			each.Clear();
			foreach (var go in objects)
			{
				if (!go.isAsset)
				{
					foreach (var c in go.components)
					{
						if (c is MonoBehaviour mb && mb.awoken && FindMessage(mb.GetType(), name) is not null)
						{
							each.Add(mb);
						}
					}
				}
			}
			foreach (var mb in each.ToArray())
			{
				if (!mb.destroyed)
				{
					Message(mb, name, args);
				}
			}
		}

		// ---- scenes
		internal static void LoadScene(string name)
		{
			if (inFrame || loading || busy > 0)
			{
				pendingScene = name;
				return;
			}
			if (!scenes.TryGetValue(name, out var build))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
				return;
			}
			loading = true;
			try
			{
				foreach (var root in SceneRoots())
				{
					if (!root.keepOnLoad && !root.destroyed)
					{
						DestroyNow(root);
					}
				}
				activeScene = name;
				suspend++;
				try
				{
					build();
				}
				finally
				{
					suspend--;
				}
				Wake(SceneRoots());
				// What a scene destroys while waking goes before its first Start, as in the engine.
				RunDueDestroys();
			}
			finally
			{
				loading = false;
			}
			if (pendingScene != null)
			{
				var s = pendingScene;
				pendingScene = null;
				LoadScene(s);
			}
		}
	}

	// The host's API: registering scenes and prefabs, running frames, application events.
	public static class EngineHost
	{
		public static float frameTime = 1f / 30;
		public static bool verbose;
		public static readonly List<string> Errors = new List<string>();

		public static void RegisterScene(string name, Action build)
		{
			Engine.scenes[name] = build;
		}
		public static void RegisterPrefab(string path, Object prefab)
		{
			Engine.prefabs[path] = prefab;
		}
		public static GameObject BuildPrefab(Func<GameObject> build)
		{
			Engine.assetDepth++;
			try
			{
				return build();
			}
			finally
			{
				Engine.assetDepth--;
			}
		}
		public static void LoadScene(string name)
		{
			SceneManager.LoadScene(name);
		}
		public static void Frame()
		{
			Engine.Frame();
		}
		public static void Run(float seconds)
		{
			int n = Math.Max(1, (int)Math.Round(seconds / frameTime));
			for (int i = 0; i < n; i++)
			{
				Engine.Frame();
			}
		}
		public static IEnumerable<GameObject> Roots
		{
			get { return Engine.SceneRoots(); }
		}
		public static string ActiveScene
		{
			get { return Engine.activeScene; }
		}
		public static void Click(GameObject go)
		{
			Dispatch(() => go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver));
		}
		public static void Pause(bool paused)
		{
			Dispatch(() => Engine.Broadcast("OnApplicationPause", paused));
		}
		public static void Quit()
		{
			Dispatch(() => Engine.Broadcast("OnApplicationQuit"));
		}
		// Runs host code that calls into scripts; a scene load they ask for happens when it returns, as at the end of a frame.
		public static void Dispatch(Action action)
		{
			Engine.busy++;
			try
			{
				action();
			}
			finally
			{
				Engine.busy--;
			}
			if (Engine.busy == 0 && !Engine.inFrame && Engine.pendingScene != null)
			{
				var s = Engine.pendingScene;
				Engine.pendingScene = null;
				Engine.LoadScene(s);
			}
		}
		public static void SetPaths(string persistentDataPath, string streamingAssetsPath)
		{
			Application.persistentDataPath = persistentDataPath;
			Application.streamingAssetsPath = streamingAssetsPath;
			PlayerPrefs.Unload();
		}

		// Destroys every object (DontDestroyOnLoad ones too) and clears time, pending work and the PlayerPrefs cache.
		public static void Reset()
		{
			Engine.pendingScene = null;
			foreach (var root in Engine.SceneRoots())
			{
				if (!root.destroyed)
				{
					Engine.DestroyNow(root);
				}
			}
			Engine.objects.RemoveAll(g => !g.isAsset);
			Engine.routines.Clear();
			Engine.destroys.Clear();
			Engine.startQueue.Clear();
			Engine.frameCount = 0;
			Engine.activeScene = "";
			Time.Reset();
			PlayerPrefs.Unload();
			Errors.Clear();
		}
	}
}
