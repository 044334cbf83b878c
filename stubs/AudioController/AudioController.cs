// Stand-in for ClockStone's AudioController: keeps the music playing, the sounds started and the category volumes.
using System.Collections.Generic;
using UnityEngine;

public class AudioItem
{
	public string Name;
}

public class AudioObject
{
	public AudioItem audioItem;
	public float volume;
	public float startedAt; // Time.time at which it becomes audible (after its delay)
	public bool stopped;
	public string audioID { get { return audioItem.Name; } }

	public bool IsPlaying()
	{
		return !stopped && Time.time < startedAt + AudioController.clipLength;
	}
}

public static class AudioController
{
	public static float clipLength = 1f; // clips are blank here: every sound lasts this long
	public static string currentMusic;
	public static bool musicPaused;
	public static readonly List<AudioObject> sounds = new List<AudioObject>();
	public static readonly Dictionary<string, float> categoryVolumes = new Dictionary<string, float> { { "BGM", 1f }, { "FX", 1f } };

	public static AudioObject Play(string name, float volume = 1f, float delay = 0f, float startTime = 0f)
	{
		var o = new AudioObject { audioItem = new AudioItem { Name = name }, volume = volume * GetCategoryVolume("FX"), startedAt = Time.time + delay - startTime };
		sounds.Add(o);
		return o;
	}

	public static AudioObject PlayMusic(string name, float volume = 1f, float delay = 0f, float startTime = 0f)
	{
		currentMusic = name;
		musicPaused = false;
		return new AudioObject { audioItem = new AudioItem { Name = name }, volume = volume * GetCategoryVolume("BGM"), startedAt = Time.time + delay - startTime };
	}

	/// <summary>
	/// fadeOut is ignored in this stub and the music stops at once, unlike ClockStone's
	/// AudioController, which fades it out over that many seconds.
	/// </summary>
	public static void StopMusic(float fadeOut = 0f)
	{
		currentMusic = null;
		musicPaused = false;
	}

	public static void PauseMusic()
	{
		if (currentMusic != null)
		{
			musicPaused = true;
		}
	}

	public static void UnpauseMusic()
	{
		musicPaused = false;
	}

	public static void Stop(string name)
	{
		if (name == currentMusic)
		{
			StopMusic();
		}
		foreach (var o in sounds)
		{
			if (o.audioID == name)
			{
				o.stopped = true;
			}
		}
	}

	public static void SetCategoryVolume(string category, float volume)
	{
		categoryVolumes[category] = volume;
	}

	public static float GetCategoryVolume(string category)
	{
		float v;
		return categoryVolumes.TryGetValue(category, out v) ? v : 1f;
	}

	public static bool IsPlaying(string name)
	{
		if (name == currentMusic && !musicPaused)
		{
			return true;
		}
		foreach (var o in sounds)
		{
			if (o.audioID == name && o.IsPlaying())
			{
				return true;
			}
		}
		return false;
	}
}
