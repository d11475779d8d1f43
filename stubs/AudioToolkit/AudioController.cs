// Stand-in for ClockStone's AudioController (the audio toolkit is not available on .NET): categories, items and what plays.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// The singleton a scene holds, with the categories and items; Play makes an AudioObject that plays nothing but knows
// how long, how loud, paused or not.
public class AudioController : MonoBehaviour
{
	public AudioCategory[] AudioCategories = new AudioCategory[0];
	// Kept across scene loads (music goes on from one scene to the next); a second controller removes itself.
	public bool Persistent = true;

	static AudioController s_instance;
	[NonSerialized] readonly List<AudioObject> m_playing = new List<AudioObject>();
	[NonSerialized] AudioObject m_music;

	#region INSTANCE
	void Awake()
	{
		if (s_instance && s_instance != this)
		{
			Destroy(this);
			return;
		}
		s_instance = this;
		if (Persistent) DontDestroyOnLoad(gameObject);
	}

	void OnDestroy()
	{
		if (ReferenceEquals(s_instance, this)) s_instance = null;
	}

	static AudioController Instance
	{
		get
		{
			if (!s_instance) s_instance = FindObjectOfType<AudioController>();
			if (!s_instance) Debug.LogWarning("No AudioController found in the scene");
			return s_instance;
		}
	}
	#endregion

	#region LOOKUP
	AudioCategory FindCategory(string name)
	{
		return (AudioCategories ?? new AudioCategory[0]).FirstOrDefault(c => c != null && c.Name == name);
	}

	bool FindItem(string audioID, out AudioItem item, out AudioCategory category)
	{
		foreach (AudioCategory c in AudioCategories ?? new AudioCategory[0])
		{
			if (c == null || c.AudioItems == null) continue;
			foreach (AudioItem i in c.AudioItems)
				if (i != null && i.Name == audioID) { item = i; category = c; return true; }
		}
		item = null; category = null;
		return false;
	}

	List<AudioObject> Alive()
	{
		m_playing.RemoveAll(o => !o || !o.IsAlive());
		return m_playing;
	}
	#endregion

	#region PLAY
	AudioObject PlayItem(string audioID, Transform parent, float volume, float delay, float startTime)
	{
		if (!FindItem(audioID, out AudioItem item, out AudioCategory category))
		{
			Debug.LogWarning("Audio item with name '" + audioID + "' does not exist");
			return null;
		}
		AudioSubItem[] subs = (item.subItems ?? new AudioSubItem[0]).Where(s => s != null && s.Clip != null).ToArray();
		AudioSubItem sub = subs.Length > 0 ? subs[item.m_nextSubItem++ % subs.Length] : null;
		// Each play makes a new child object holding an AudioObject but no AudioSource, so nothing
		// is heard in this stub, unlike the audio toolkit, whose AudioObject plays its chosen clip
		// through an AudioSource on that object.
		GameObject go = new GameObject("AudioObject:" + audioID);
		go.transform.parent = parent ? parent : transform;
		go.transform.localPosition = Vector3.zero;
		AudioObject obj = go.AddComponent<AudioObject>();
		float subVolume = sub != null ? sub.Volume : 1f;
		obj.Setup(item, category, sub != null ? sub.Clip : null, volume * item.Volume * subVolume, delay, startTime);
		m_playing.Add(obj);
		return obj;
	}

	public static AudioObject Play(string audioID) { return Play(audioID, 1f, 0f, 0f); }
	public static AudioObject Play(string audioID, Transform parentObj)
	{
		AudioController c = Instance;
		return c ? c.PlayItem(audioID, parentObj, 1f, 0f, 0f) : null;
	}
	public static AudioObject Play(string audioID, float volume, float delay = 0f, float startTime = 0f)
	{
		AudioController c = Instance;
		return c ? c.PlayItem(audioID, null, volume, delay, startTime) : null;
	}

	// One music at a time: the music playing before stops at once.
	public static AudioObject PlayMusic(string audioID) { return PlayMusic(audioID, 1f, 0f, 0f); }
	public static AudioObject PlayMusic(string audioID, float volume, float delay = 0f, float startTime = 0f)
	{
		AudioController c = Instance;
		if (!c) return null;
		StopMusic();
		c.m_music = c.PlayItem(audioID, null, volume, delay, startTime);
		return c.m_music;
	}

	public static bool StopMusic() { return StopMusic(0f); }
	public static bool StopMusic(float fadeOut)
	{
		AudioController c = Instance;
		if (!c || !c.m_music || !c.m_music.IsAlive()) return false;
		c.m_music.Stop(fadeOut);
		c.m_music = null;
		return true;
	}

	public static AudioObject GetCurrentMusic()
	{
		AudioController c = Instance;
		return c && c.m_music && c.m_music.IsAlive() ? c.m_music : null;
	}
	#endregion

	#region STOP AND QUERY
	public static bool Stop(string audioID) { return Stop(audioID, 0f); }
	public static bool Stop(string audioID, float fadeOut)
	{
		List<AudioObject> objects = GetPlayingAudioObjects(audioID, true);
		foreach (AudioObject o in objects) o.Stop(fadeOut);
		return objects.Count > 0;
	}

	public static void StopAll() { StopAll(0f); }
	public static void StopAll(float fadeOut)
	{
		AudioController c = Instance;
		if (c) foreach (AudioObject o in c.Alive().ToArray()) o.Stop(fadeOut);
	}

	// Playing means started and not yet ended, stopped or paused (a fade-out still sounds).
	public static bool IsPlaying(string audioID) { return GetPlayingAudioObjects(audioID).Count > 0; }

	public static List<AudioObject> GetPlayingAudioObjects(string audioID, bool includePausedAudio = false)
	{
		AudioController c = Instance;
		if (!c) return new List<AudioObject>();
		return c.Alive().Where(o => o.audioID == audioID && (includePausedAudio || o.IsPlaying())).ToList();
	}

	public static List<AudioObject> GetPlayingAudioObjectsInCategory(string categoryName, bool includePausedAudio = false)
	{
		AudioController c = Instance;
		if (!c) return new List<AudioObject>();
		return c.Alive().Where(o => o.category != null && o.category.Name == categoryName && (includePausedAudio || o.IsPlaying()))
			.ToList();
	}

	public static List<AudioObject> GetPlayingAudioObjects(bool includePausedAudio = false)
	{
		AudioController c = Instance;
		if (!c) return new List<AudioObject>();
		return c.Alive().Where(o => includePausedAudio || o.IsPlaying()).ToList();
	}

	public static AudioItem GetAudioItem(string audioID)
	{
		AudioController c = Instance;
		if (!c) return null;
		if (c.FindItem(audioID, out AudioItem item, out AudioCategory category)) return item;
		Debug.LogWarning("Audio item with name '" + audioID + "' does not exist");
		return null;
	}
	#endregion

	#region CATEGORIES
	// Pausing holds what plays in the category now; sounds played afterwards in it play normally.
	public static void PauseCategory(string categoryName) { PauseCategory(categoryName, 0f); }
	public static void PauseCategory(string categoryName, float fadeOut)
	{
		foreach (AudioObject o in GetPlayingAudioObjectsInCategory(categoryName, false)) o.Pause(fadeOut);
	}

	public static void UnpauseCategory(string categoryName) { UnpauseCategory(categoryName, 0f); }
	public static void UnpauseCategory(string categoryName, float fadeIn)
	{
		foreach (AudioObject o in GetPlayingAudioObjectsInCategory(categoryName, true)) o.Unpause(fadeIn);
	}

	public static AudioCategory GetCategory(string categoryName)
	{
		AudioController c = Instance;
		return c ? c.FindCategory(categoryName) : null;
	}

	public static void SetCategoryVolume(string categoryName, float volume)
	{
		AudioCategory category = GetCategory(categoryName);
		if (category != null) category.Volume = volume;
		else Debug.LogWarning("No audio category with name " + categoryName);
	}

	public static float GetCategoryVolume(string categoryName)
	{
		AudioCategory category = GetCategory(categoryName);
		if (category != null) return category.Volume;
		Debug.LogWarning("No audio category with name " + categoryName);
		return 0f;
	}
	#endregion
}
