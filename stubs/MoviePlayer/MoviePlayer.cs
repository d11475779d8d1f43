// Stand-in for SHUU Games' MoviePlayer (the MJPEG-AVI decoder is not available on .NET): times a video from its AVI header.
using System;
using System.Text;
using UnityEngine;

namespace MP
{
	public class LoadOptions
	{
		public static LoadOptions Default { get { return new LoadOptions(); } }
	}
}

public class MoviePlayerBase : MonoBehaviour
{
	public TextAsset source;
	public bool play;
	public float videoTime;
	[NonSerialized] public float lengthSeconds;
	[NonSerialized] public Texture2D framebuffer;
	[NonSerialized] bool m_wasPlaying;

	void Update()
	{
		if (play && source != null)
		{
			videoTime += Time.deltaTime;
			if (videoTime >= lengthSeconds) { videoTime = lengthSeconds; play = false; }
		}
		if (play != m_wasPlaying && audio != null)
		{
			if (play) audio.Play();
			else audio.Pause();
		}
		m_wasPlaying = play;
	}
}

// Load reads the video's length and size from its AVI header, puts a blank frame texture on the renderer's material and
// a silent clip of that length on the AudioSource; while `play` is set the playing time advances with the game time
// until the end. Nothing is decoded or shown.
public class MoviePlayer : MoviePlayerBase
{
	public bool Load(TextAsset asset, MP.LoadOptions loadOptions)
	{
		Unload();
		if (asset == null)
		{
			Debug.LogWarning("MoviePlayer: no movie to load");
			return false;
		}
		int width, height;
		if (!ReadAviHeader(asset.bytes, out lengthSeconds, out width, out height))
			Debug.LogWarning("MoviePlayer: " + asset.name + " has no AVI header; its length is 0");
		source = asset;
		framebuffer = new Texture2D(Math.Max(1, width), Math.Max(1, height));
		framebuffer.name = asset.name;
		if (renderer != null && renderer.material != null) renderer.material.mainTexture = framebuffer;
		if (audio != null) audio.clip = AudioClip.Create(asset.name, lengthSeconds);
		return true;
	}

	public void Unload()
	{
		if (source == null) return;
		if (audio != null) { audio.Stop(); audio.clip = null; }
		if (renderer != null && renderer.material != null && renderer.material.mainTexture == framebuffer)
			renderer.material.mainTexture = null;
		source = null; framebuffer = null;
		play = false; videoTime = 0f; lengthSeconds = 0f;
	}

	// RIFF 'AVI ' file: the 'avih' main header holds microseconds per frame (1st DWORD), total frames (5th), width and
	// height (9th, 10th); an OpenDML 'dmlh' header, if any, holds the frame count of the whole file.
	static bool ReadAviHeader(byte[] b, out float seconds, out int width, out int height)
	{
		seconds = 0f; width = height = 0;
		if (b == null || b.Length < 12 || Tag(b, 0) != "RIFF" || Tag(b, 8) != "AVI ") return false;
		int avih = Find(b, "avih", 40);
		if (avih < 0) return false;
		uint usPerFrame = UInt(b, avih + 8), frames = UInt(b, avih + 24);
		width = (int)Math.Min(UInt(b, avih + 40), 4096u);
		height = (int)Math.Min(UInt(b, avih + 44), 4096u);
		int dmlh = Find(b, "dmlh", 4);
		if (dmlh >= 0) frames = Math.Max(frames, UInt(b, dmlh + 8));
		seconds = (float)(usPerFrame * (double)frames / 1000000.0);
		return true;
	}

	static string Tag(byte[] b, int at) { return Encoding.ASCII.GetString(b, at, 4); }
	static uint UInt(byte[] b, int at) { return BitConverter.ToUInt32(b, at); }

	// The first chunk with that FourCC whose data holds at least `size` bytes.
	static int Find(byte[] b, string fourCC, int size)
	{
		byte[] tag = Encoding.ASCII.GetBytes(fourCC);
		for (int i = 12; i + 8 + size <= b.Length; i++)
			if (b[i] == tag[0] && b[i + 1] == tag[1] && b[i + 2] == tag[2] && b[i + 3] == tag[3]) return i;
		return -1;
	}
}
