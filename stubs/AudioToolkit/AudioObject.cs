// Stand-in for ClockStone's AudioObject (the audio toolkit is not available on .NET): one silent sound, on its own object.
using System;
using UnityEngine;

// It keeps its clip position in real time (paused time and the delay don't count), its pitch, volume and fades, and
// goes away when its clip ends (never, if its item loops).
public class AudioObject : MonoBehaviour
{
	enum FadeEnd { None, Stop, Pause }

	[NonSerialized] AudioItem m_item;
	[NonSerialized] AudioCategory m_category;
	[NonSerialized] AudioClip m_clip;
	[NonSerialized] float m_volume = 1f, m_pitch = 1f, m_position, m_delay, m_last;
	[NonSerialized] bool m_paused, m_finished;
	[NonSerialized] float m_fade = 1f, m_fadeFrom = 1f, m_fadeTo = 1f, m_fadeTime, m_fadeDuration;
	[NonSerialized] FadeEnd m_fadeEnd;

	public string audioID { get { return m_item != null ? m_item.Name : ""; } }
	public AudioCategory category { get { return m_category; } }
	public AudioClip clip { get { return m_clip; } }
	public float clipLength { get { return m_clip != null ? m_clip.length : 0f; } }
	public float volume { get { return m_volume; } set { m_volume = value; } }
	public float pitch { get { return m_pitch; } set { Sync(); m_pitch = value; } }

	internal void Setup(AudioItem item, AudioCategory category, AudioClip clip, float volume, float delay, float startTime)
	{
		m_item = item; m_category = category; m_clip = clip;
		m_volume = volume; m_delay = Mathf.Max(0f, delay); m_position = Mathf.Max(0f, startTime);
		m_last = Time.realtimeSinceStartup;
	}

	// Brings the clock up to now: the delay first, then the clip position at the pitch, and the fade.
	void Sync()
	{
		float now = Time.realtimeSinceStartup, dt = now - m_last;
		m_last = now;
		if (m_finished || m_paused || dt <= 0f) return;
		if (m_fadeDuration > 0f)
		{
			m_fadeTime += dt;
			m_fade = Mathf.Lerp(m_fadeFrom, m_fadeTo, m_fadeTime / m_fadeDuration);
			if (m_fadeTime >= m_fadeDuration)
			{
				m_fadeDuration = 0f;
				if (m_fadeEnd == FadeEnd.Stop) { m_finished = true; return; }
				if (m_fadeEnd == FadeEnd.Pause) { m_paused = true; m_fade = 1f; return; }
			}
		}
		float used = Mathf.Min(dt, m_delay);
		m_delay -= used;
		m_position += (dt - used) * Math.Abs(m_pitch);
		float len = clipLength;
		if (m_position < len) return;
		if (m_item != null && m_item.Loop && len > 0f) m_position %= len;
		else m_finished = true;
	}

	void StartFade(float from, float to, float duration, FadeEnd end)
	{
		Sync();
		m_fadeFrom = from; m_fadeTo = to; m_fadeTime = 0f; m_fadeDuration = duration; m_fadeEnd = end; m_fade = from;
	}

	public bool IsPlaying() { Sync(); return !m_finished && !m_paused && !m_destroyed; }
	public bool IsPaused() { Sync(); return !m_finished && m_paused && !m_destroyed; }
	internal bool IsAlive() { Sync(); return !m_finished && !m_destroyed; }
	bool Fading(FadeEnd end) { return m_fadeDuration > 0f && m_fadeEnd == end; }

	public void Stop() { Stop(0f); }
	public void Stop(float fadeOutLength)
	{
		Sync();
		if (fadeOutLength > 0f && !m_paused && !m_finished) StartFade(m_fade, 0f, fadeOutLength, FadeEnd.Stop);
		else { m_finished = true; Destroy(gameObject); }
	}

	public void FadeIn(float fadeInTime)
	{
		if (fadeInTime > 0f) StartFade(0f, 1f, fadeInTime, FadeEnd.None);
	}

	public void FadeOut(float fadeOutLength)
	{
		if (fadeOutLength > 0f) StartFade(m_fade, 0f, fadeOutLength, FadeEnd.None);
	}

	public void Pause() { Pause(0f); }
	public void Pause(float fadeOutTime)
	{
		Sync();
		if (m_finished || m_paused) return;
		if (Fading(FadeEnd.Stop)) { Stop(); return; }
		if (fadeOutTime > 0f) StartFade(m_fade, 0f, fadeOutTime, FadeEnd.Pause);
		else { m_paused = true; m_fadeDuration = 0f; m_fade = 1f; }
	}

	public void Unpause() { Unpause(0f); }
	public void Unpause(float fadeInTime)
	{
		Sync();
		if (m_finished) return;
		if (!m_paused && !Fading(FadeEnd.Pause)) return;
		m_paused = false;
		if (fadeInTime > 0f) StartFade(0f, 1f, fadeInTime, FadeEnd.None);
		else { m_fadeDuration = 0f; m_fadeEnd = FadeEnd.None; m_fade = 1f; }
	}

	// The category volume is read when the total volume is asked for, so there is nothing stale to apply.
	public void _ApplyVolumeBoth() { Sync(); }

	void Update()
	{
		Sync();
		if (m_finished) Destroy(gameObject);
	}
}
