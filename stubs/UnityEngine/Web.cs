// Stand-in for the Unity engine (UnityEngine): WWW (local paths, file:// and http:// URLs) and PlayerPrefs (kept in a file under the persistent path).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		static readonly HttpClient http = new HttpClient();
		readonly Task<byte[]> task;
		public string url { get; }
		public ThreadPriority threadPriority = ThreadPriority.Normal;

		public WWW(string url)
		{
			this.url = url;
			if (url.StartsWith("http://") || url.StartsWith("https://"))
			{
				task = Task.Run(async () =>
				{
					var r = await http.GetAsync(url);
					if (!r.IsSuccessStatusCode)
					{
						throw new HttpRequestException((int)r.StatusCode + " " + r.ReasonPhrase);
					}
					return await r.Content.ReadAsByteArrayAsync();
				});
			}
			else
			{
				var path = url.StartsWith("file://") ? new Uri(url).LocalPath : url;
				try
				{
					task = Task.FromResult(File.ReadAllBytes(path));
				}
				catch (Exception e)
				{
					task = Task.FromException<byte[]>(e);
				}
			}
		}
		// While the request is in flight, each check lets up to one frame's real time pass: frames don't outrun a download.
		public bool isDone
		{
			get { return task.IsCompleted || Task.WaitAny(new Task[] { task }, TimeSpan.FromSeconds(EngineHost.frameTime)) == 0; }
		}
		public float progress
		{
			// Only 0 or 1 here; Unity reports partial progress while a download is running.
			get { return task.IsCompleted ? 1 : 0; }
		}
		public string error
		{
			get { return !task.IsCompleted ? null : task.IsFaulted ? (task.Exception.InnerException ?? task.Exception).Message : null; }
		}
		public byte[] bytes
		{
			get { return task.IsCompletedSuccessfully ? task.Result : new byte[0]; }
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> prefs;
		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}
		static Dictionary<string, string> Prefs
		{
			get
			{
				if (prefs is null)
				{
					prefs = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
				}
				return prefs;
			}
		}
		internal static void Unload()
		{
			prefs = null;
		}

		public static void SetString(string key, string value)
		{
			// Each change is written to the file at once, while Unity keeps changes in memory
			// until Save is called or the application quits.
			Prefs[key] = value;
			Save();
		}
		public static string GetString(string key, string defaultValue = "")
		{
			return Prefs.TryGetValue(key, out var v) ? v : defaultValue;
		}
		public static bool HasKey(string key)
		{
			return Prefs.ContainsKey(key);
		}
		public static void DeleteKey(string key)
		{
			if (Prefs.Remove(key))
			{
				// Deleting a key also writes the file at once in this stub, while Unity keeps the
				// deletion in memory until it saves.
				Save();
			}
		}
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs));
		}
	}
}
