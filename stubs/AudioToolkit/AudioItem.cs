// Stand-in for ClockStone's audio data (the audio toolkit is not available on .NET): categories, items, their clips.
using System;
using UnityEngine;

[Serializable]
public class AudioCategory
{
	public string Name = "";
	public float Volume = 1f;
	public AudioItem[] AudioItems = new AudioItem[0];

	public AudioCategory() { }
	public AudioCategory(string name, params AudioItem[] items) { Name = name; AudioItems = items; }
}

[Serializable]
public class AudioItem
{
	public string Name = "";
	public bool Loop;
	public float Volume = 1f;
	public AudioSubItem[] subItems = new AudioSubItem[0];
	[NonSerialized] internal int m_nextSubItem;

	public AudioItem() { }
	public AudioItem(string name, params AudioClip[] clips)
	{
		Name = name;
		subItems = Array.ConvertAll(clips, c => new AudioSubItem { Clip = c });
	}
}

[Serializable]
public class AudioSubItem
{
	public AudioClip Clip;
	public float Volume = 1f;
}
