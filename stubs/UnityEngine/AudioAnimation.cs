// Stand-in for UnityEngine's Animation and audio (Unity is not available on .NET): nothing moves and nothing sounds,
// but clips play for their length (animations in scaled game time, audio in real time) so the game knows what plays.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public class AnimationClip : Object
	{
		float m_length;

		public float length { get { return m_length; } }
		public WrapMode wrapMode { get; set; }

		public static AnimationClip Create(string name, float length) { return new AnimationClip { name = name, m_length = length }; }
	}

	// One clip of an Animation: its time advances lazily, by the game time passed since it was last looked at.
	public sealed class AnimationState
	{
		// The frame clock adds up 1/60 s in floats: 60 frames make 0.9999997 s, which must still end a 1 s clip.
		internal const float EndTolerance = 1e-5f;
		string m_name;
		AnimationClip m_clip;
		float m_time, m_speed = 1f, m_last;
		bool m_enabled;
		WrapMode m_wrapMode;

		internal AnimationState(AnimationClip clip, string name, WrapMode wrapMode)
		{
			m_clip = clip; m_name = name; m_wrapMode = wrapMode;
		}

		public string name { get { return m_name; } set { m_name = value; } }
		public AnimationClip clip { get { return m_clip; } internal set { m_clip = value; } }
		public float length { get { return m_clip != null ? m_clip.length : 0f; } }
		public float time { get { Advance(); return m_time; } set { Advance(); m_time = value; } }
		public float normalizedTime
		{
			get { float l = length; return l > 0f ? time / l : 0f; }
			set { time = value * length; }
		}
		public float speed { get { return m_speed; } set { Advance(); m_speed = value; } }
		public float weight { get; set; }
		public bool enabled { get { Advance(); return m_enabled; } set { Advance(); m_enabled = value; } }
		public WrapMode wrapMode { get { return m_wrapMode; } set { Advance(); m_wrapMode = value; } }

		internal void Advance()
		{
			float now = Time.time, elapsed = now - m_last;
			m_last = now;
			if (!m_enabled || elapsed <= 0f || m_speed == 0f) return;
			m_time += elapsed * m_speed;
			float len = length;
			if (m_wrapMode == WrapMode.Loop || m_wrapMode == WrapMode.PingPong) return;
			if (m_wrapMode == WrapMode.ClampForever) m_time = Mathf.Clamp(m_time, 0f, len);
			else if (m_speed > 0f ? m_time >= len - EndTolerance : m_time <= EndTolerance) { m_enabled = false; m_time = 0f; weight = 0f; }
		}

		internal void Start()
		{
			Advance();
			if (!m_enabled)
			{
				if (m_speed < 0f && m_time == 0f) m_time = length;
				m_enabled = true;
			}
			weight = 1f;
		}

		internal void Stop()
		{
			Advance();
			m_enabled = false; m_time = 0f; weight = 0f;
		}
	}

	// The legacy Animation: named states over clips; Play stops the others, a Once clip stops at its end.
	public class Animation : Behaviour, IEnumerable
	{
		AnimationClip m_clip;
		bool m_playAutomatically = true;
		WrapMode m_wrapMode;
		List<AnimationClip> m_clips = new List<AnimationClip>();
		List<string> m_clipNames = new List<string>();
		[NonSerialized] List<AnimationState> m_states;

		// The default clip; like the inspector, setting it also lists it among the states.
		public AnimationClip clip
		{
			get { return m_clip; }
			set
			{
				m_clip = value;
				if (value != null && !States().Any(s => s.clip == value)) AddClip(value, value.name);
			}
		}
		public bool playAutomatically { get { return m_playAutomatically; } set { m_playAutomatically = value; } }
		public WrapMode wrapMode
		{
			get { return m_wrapMode; }
			set { m_wrapMode = value; foreach (AnimationState s in States()) s.wrapMode = value; }
		}
		public bool isPlaying { get { return States().Any(s => s.enabled); } }
		public AnimationState this[string name] { get { return Find(name); } }

		List<AnimationState> States()
		{
			if (m_states == null)
			{
				m_states = new List<AnimationState>();
				for (int i = 0; i < m_clips.Count; i++) m_states.Add(NewState(m_clips[i], m_clipNames[i]));
			}
			return m_states;
		}

		AnimationState NewState(AnimationClip clip, string name)
		{
			return new AnimationState(clip, name, clip != null && clip.wrapMode != WrapMode.Default ? clip.wrapMode : m_wrapMode);
		}

		AnimationState Find(string name) { return States().FirstOrDefault(s => s.name == name); }

		bool CanPlay()
		{
			return !m_destroyed && m_enabled && m_gameObject != null && !m_gameObject.m_isPrefab && m_gameObject.activeInHierarchy;
		}

		public bool Play() { return Play(PlayMode.StopSameLayer); }
		public bool Play(PlayMode mode)
		{
			if (m_clip == null) return false;
			AnimationState state = States().FirstOrDefault(s => s.clip == m_clip && s.name == m_clip.name) ?? States().FirstOrDefault(s => s.clip == m_clip);
			if (state == null) { AddClip(m_clip, m_clip.name); state = Find(m_clip.name); }
			return Play(state);
		}
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState state = Find(animation);
			if (state == null)
			{
				if (CanPlay()) Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			return Play(state);
		}

		// Layers are not kept apart here: StopSameLayer and StopAll both stop the other states.
		bool Play(AnimationState state)
		{
			if (!CanPlay()) return false;
			foreach (AnimationState s in States()) if (s != state) s.Stop();
			state.Start();
			return true;
		}

		public bool IsPlaying(string name) { AnimationState s = Find(name); return s != null && s.enabled; }
		public void Stop() { foreach (AnimationState s in States()) s.Stop(); }
		public void Stop(string name) { Find(name)?.Stop(); }
		public void Rewind() { foreach (AnimationState s in States()) s.time = 0f; }
		public void Rewind(string name) { AnimationState s = Find(name); if (s != null) s.time = 0f; }
		/// <summary>
		/// Sample does nothing in this stub. In Unity, it applies the current state of the enabled
		/// animations to the object at once.
		/// </summary>
		public void Sample() { }

		public void AddClip(AnimationClip clip, string newName)
		{
			int i = m_clipNames.IndexOf(newName);
			if (i >= 0)
			{
				m_clips[i] = clip;
				States()[i].clip = clip;
				return;
			}
			States();
			m_clips.Add(clip); m_clipNames.Add(newName);
			m_states.Add(NewState(clip, newName));
		}

		public IEnumerator GetEnumerator() { return States().ToArray().GetEnumerator(); }

		internal override void OnEnabledChanged(bool enabled)
		{
			if (!enabled) Stop();
			else if (m_playAutomatically && m_clip != null) Play();
		}
	}

	[Serializable]
	public struct Keyframe
	{
		float m_time, m_value, m_inTangent, m_outTangent;

		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			m_time = time; m_value = value; m_inTangent = inTangent; m_outTangent = outTangent;
		}

		public float time { get { return m_time; } set { m_time = value; } }
		public float value { get { return m_value; } set { m_value = value; } }
		public float inTangent { get { return m_inTangent; } set { m_inTangent = value; } }
		public float outTangent { get { return m_outTangent; } set { m_outTangent = value; } }
	}

	// Keys in time order, evaluated by cubic Hermite interpolation with their tangents, clamped outside their range.
	[Serializable]
	public class AnimationCurve
	{
		[SerializeField] Keyframe[] m_keys;

		public AnimationCurve() { m_keys = new Keyframe[0]; }
		public AnimationCurve(params Keyframe[] keys) { m_keys = (keys ?? new Keyframe[0]).OrderBy(k => k.time).ToArray(); }

		public Keyframe[] keys
		{
			get { return m_keys.ToArray(); }
			set { m_keys = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToArray(); }
		}
		public int length { get { return m_keys.Length; } }
		public Keyframe this[int index] { get { return m_keys[index]; } }

		public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }
		public int AddKey(Keyframe key)
		{
			if (m_keys.Any(k => k.time == key.time)) return -1;
			List<Keyframe> list = m_keys.ToList();
			int i = list.FindIndex(k => k.time > key.time);
			if (i < 0) i = list.Count;
			list.Insert(i, key);
			m_keys = list.ToArray();
			return i;
		}

		public float Evaluate(float time)
		{
			Keyframe[] k = m_keys;
			if (k.Length == 0) return 0f;
			if (time <= k[0].time) return k[0].value;
			if (time >= k[k.Length - 1].time) return k[k.Length - 1].value;
			int i = 1;
			while (k[i].time < time) i++;
			Keyframe a = k[i - 1], b = k[i];
			float dt = b.time - a.time;
			if (dt <= 0f || float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
			float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent
				+ (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * dt * b.inTangent;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float tangent = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}
	}

	public class AudioClip : Object
	{
		float m_length;
		int m_frequency = 44100, m_channels = 2;

		internal AudioClip() { }

		public float length { get { return m_length; } }
		public int channels { get { return m_channels; } }

		/// <summary>A silent clip of that length (the stand-ins make clips this way).</summary>
		public static AudioClip Create(string name, float length) { return new AudioClip { name = name, m_length = length }; }
	}

	// No sound device: a clip "plays" for clip.length / |pitch| seconds of real time, then stops unless it loops.
	public class AudioSource : Behaviour
	{
		AudioClip m_clip;
		float m_volume = 1f, m_pitch = 1f;
		bool m_loop, m_mute, m_playOnAwake = true;
		[NonSerialized] bool m_playing, m_paused;
		[NonSerialized] float m_position, m_last;
		[NonSerialized] List<float> m_oneShotEnds = new List<float>();

		public AudioClip clip
		{
			get { return m_clip; }
			set { if (value == m_clip) return; Sync(); m_clip = value; m_playing = m_paused = false; m_position = 0f; }
		}
		public float volume { get { return m_volume; } set { m_volume = Mathf.Clamp01(value); } }
		public float pitch { get { return m_pitch; } set { Sync(); m_pitch = value; } }
		public bool loop { get { return m_loop; } set { Sync(); m_loop = value; } }
		public bool playOnAwake { get { return m_playOnAwake; } set { m_playOnAwake = value; } }
		public float time
		{
			get { Sync(); return m_position; }
			set { Sync(); m_position = Mathf.Clamp(value, 0f, m_clip != null ? m_clip.length : 0f); }
		}
		public bool isPlaying
		{
			get
			{
				Sync();
				return m_playing && !m_paused || m_oneShotEnds.Any(t => t > Time.realtimeSinceStartup);
			}
		}

		void Sync()
		{
			float now = Time.realtimeSinceStartup, elapsed = now - m_last;
			m_last = now;
			m_oneShotEnds.RemoveAll(t => t <= now);
			if (!m_playing || m_paused || elapsed <= 0f) return;
			m_position += elapsed * Math.Abs(m_pitch);
			float len = m_clip != null ? m_clip.length : 0f;
			if (m_position < len - AnimationState.EndTolerance) return;
			if (m_loop) m_position = len > 0f ? m_position % len : 0f;
			else { m_playing = false; m_position = 0f; }
		}

		bool CanPlay()
		{
			if (!m_destroyed && m_enabled && m_gameObject != null && !m_gameObject.m_isPrefab && m_gameObject.activeInHierarchy) return true;
			Debug.LogWarning("Can not play a disabled audio source");
			return false;
		}

		// Play resumes a paused clip, restarts a playing one, and starts a stopped one from its time.
		public void Play()
		{
			if (!CanPlay() || m_clip == null) return;
			Sync();
			if (m_paused) m_paused = false;
			else
			{
				if (m_playing) m_position = 0f;
				m_playing = true;
			}
		}

		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null || !CanPlay()) return;
			Sync();
			if (m_pitch != 0f) m_oneShotEnds.Add(Time.realtimeSinceStartup + clip.length / Math.Abs(m_pitch));
		}

		public void Stop()
		{
			Sync();
			m_playing = m_paused = false; m_position = 0f;
			m_oneShotEnds.Clear();
		}

		public void Pause()
		{
			Sync();
			if (m_playing) m_paused = true;
		}

		internal override void OnEnabledChanged(bool enabled)
		{
			if (!enabled) Stop();
			else if (m_playOnAwake && m_clip != null) Play();
		}
	}
}
