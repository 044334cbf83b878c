// Stand-in for the Unity engine (UnityEngine): Time, Debug, Application, Screen, Resources, Camera, Animator, assets and plain components.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float timeScale = 1;
		internal static void Reset()
		{
			time = deltaTime = unscaledDeltaTime = 0;
			timeScale = 1;
		}
	}

	public enum LogType
	{
		Error,
		Assert,
		Warning,
		Log,
		Exception
	}

	public static class Debug
	{
		static void Write(LogType type, object message)
		{
			var text = type + ": " + message;
			if (type == LogType.Error || type == LogType.Exception)
			{
				lock (EngineHost.Errors)
				{
					if (EngineHost.Errors.Count < 1000)
					{
						EngineHost.Errors.Add(text);
					}
				}
			}
			// Only exceptions reach the console unless verbose is set, and only the first 1000
			// errors are kept; Unity writes every message to its log.
			if (EngineHost.verbose || type == LogType.Exception)
			{
				Console.Error.WriteLine(text);
			}
		}
		public static void Log(object message)
		{
			Write(LogType.Log, message);
		}
		public static void Log(object message, Object context)
		{
			Write(LogType.Log, message);
		}
		public static void LogWarning(object message)
		{
			Write(LogType.Warning, message);
		}
		public static void LogWarning(object message, Object context)
		{
			Write(LogType.Warning, message);
		}
		public static void LogWarningFormat(string format, params object[] args)
		{
			Write(LogType.Warning, string.Format(format, args));
		}
		public static void LogError(object message)
		{
			Write(LogType.Error, message);
		}
		public static void LogError(object message, Object context)
		{
			Write(LogType.Error, message);
		}
		public static void LogException(Exception exception)
		{
			Write(LogType.Exception, exception);
		}
		/// <summary>
		/// This does nothing here; in Unity it pauses the editor.
		/// </summary>
		public static void Break()
		{
		}
		public static void DrawLine(Vector3 start, Vector3 end, Color color)
		{
		}
	}

	public static class Application
	{
		public static string persistentDataPath { get; internal set; } = Path.Combine(AppContext.BaseDirectory, "PersistentData");
		public static string streamingAssetsPath { get; internal set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		public static int targetFrameRate = -1;
	}

	public enum ScreenOrientation
	{
		Unknown,
		Portrait,
		PortraitUpsideDown,
		LandscapeLeft,
		LandscapeRight,
		AutoRotation
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToLandscapeLeft = true;
		public static bool autorotateToLandscapeRight = true;
		public static bool autorotateToPortrait = true;
		public static bool autorotateToPortraitUpsideDown = true;
	}

	public static class Resources
	{
		public static Object Load(string path)
		{
			return Engine.prefabs.TryGetValue(path, out var o) && o ? o : null;
		}
		public static AsyncOperation UnloadUnusedAssets()
		{
			// Nothing is unloaded in this stub, unlike Unity, which frees assets that are no
			// longer referenced.
			return new AsyncOperation();
		}
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 1;
		public Rect rect = new Rect(0, 0, 1, 1);
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (var go in Engine.SceneObjects())
				{
					if (go.activeInHierarchy && go.GetComponent<Camera>() is Camera c && c.enabled)
					{
						if (go.tag == "MainCamera")
						{
							return c;
						}
						// When no enabled camera is tagged MainCamera, this stub returns the first
						// enabled one it finds, unlike Unity, which returns null.
						first ??= c;
					}
				}
				return first;
			}
		}
		public float aspect
		{
			get { return Screen.width * rect.width / Math.Max(1f, Screen.height * rect.height); }
		}
		public Rect pixelRect
		{
			get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
		}
		// Orthographic mapping: the camera's position is the middle of its pixel rect, orthographicSize is half the height.
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			// The camera's rotation and scale are ignored here, unlike Unity, which uses the
			// camera's full transform and also supports perspective cameras.
			var c = transform.position;
			var r = pixelRect;
			return new Vector3(r.x + (0.5f + (p.x - c.x) / (2 * orthographicSize * aspect)) * r.width, r.y + (0.5f + (p.y - c.y) / (2 * orthographicSize)) * r.height, p.z - c.z);
		}
	}

	public struct AnimatorStateInfo
	{
		internal string name;
		public bool IsName(string n)
		{
			return name == n;
		}
	}

	// Plays a triggered state for clipLength seconds (scaled by speed), then goes back to "idle".
	public class Animator : Behaviour
	{
		public float speed = 1;
		public float clipLength = 0.5f;
		string state = "idle";
		float progress;
		float last;
		void Advance()
		{
			if (state != "idle")
			{
				progress += (Time.time - last) * speed / clipLength;
			}
			last = Time.time;
			if (progress >= 1)
			{
				state = "idle";
				progress = 0;
			}
		}
		public void SetTrigger(string name)
		{
			Play(name);
		}
		public void Play(string name)
		{
			Advance();
			state = name;
			progress = 0;
		}
		/// <summary>
		/// The layer argument is ignored in this stub.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
		{
			Advance();
			return new AnimatorStateInfo { name = state };
		}
	}

	public class Texture : Object
	{
		public int width;
		public int height;
	}

	public class Texture2D : Texture
	{
		Color32[] pixels;
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color32[width * height];
		}
		public Color32[] GetPixels32()
		{
			return (Color32[])pixels.Clone();
		}
		public void SetPixels32(Color32[] colors)
		{
			pixels = (Color32[])colors.Clone();
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect
		{
			get { return rect; }
		}
		public Vector2 textureRectOffset
		{
			get { return Vector2.zero; }
		}
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }
		public Bounds bounds
		{
			get { return new Bounds(new Vector3((0.5f - pivot.x) * rect.width / pixelsPerUnit, (0.5f - pivot.y) * rect.height / pixelsPerUnit, 0), new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0)); }
		}
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
		}
	}

	public class TextAsset : Object
	{
		public string text;
		public TextAsset(string text)
		{
			this.text = text;
		}
		public override string ToString()
		{
			return text;
		}
	}

	public class Renderer : Component
	{
	}

	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[2];
		public void SetPosition(int index, Vector3 position)
		{
			positions[index] = position;
		}
		public Vector3 GetPosition(int index)
		{
			return positions[index];
		}
		/// <summary>
		/// The widths are not stored here; Unity applies them to the line.
		/// </summary>
		public void SetWidth(float start, float end)
		{
		}
	}

	public class ParticleSystemRenderer : Renderer
	{
		public float velocityScale;
	}

	public class ParticleSystem : Component
	{
		public float emissionRate = 10;
	}

	public class ParticleEmitter : Component
	{
	}

	public class ParticleAnimator : Component
	{
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
	}

	public class GUIText : Behaviour
	{
	}

	public enum ThreadPriority
	{
		Low,
		BelowNormal,
		Normal,
		High
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName)
		{
			Engine.LoadScene(sceneName);
		}
	}
}
