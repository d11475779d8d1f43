// Replacement for Holoville.HOTween's Tweener (the Unity tween library is not available on .NET): one tween, by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween.Core
{
	public class TweenDelegate
	{
		public delegate void TweenCallback();
	}

	public abstract class ABSTweenComponent : IHOTweenComponent
	{
		internal string m_id = "";
		internal int m_intId = -1;
		internal bool m_isComplete;
		internal bool m_isPaused;
		internal bool m_killed;
		internal int m_completedLoops;

		public string id { get { return m_id; } set { m_id = value; } }
		public int intId { get { return m_intId; } set { m_intId = value; } }
		public bool isComplete { get { return m_isComplete; } }
		public bool isPaused { get { return m_isPaused; } }
		public int completedLoops { get { return m_completedLoops; } }

		public void Kill()
		{
			if (m_killed) return;
			m_killed = true;
			HOTween.Remove(this);
		}
		public abstract void Complete();
		public void Pause() { m_isPaused = true; }
		public void Play() { m_isPaused = false; }

		public IEnumerator WaitForCompletion()
		{
			while (!m_isComplete && !m_killed) yield return null;
		}

		internal abstract void Update(float deltaTime);
	}
}

namespace Holoville.HOTween
{
	public interface IHOTweenComponent
	{
		string id { get; set; }
		int intId { get; set; }
		bool isComplete { get; }
		bool isPaused { get; }
		int completedLoops { get; }
		void Kill();
		void Complete();
		void Pause();
		void Play();
	}

	public class Tweener : ABSTweenComponent
	{
		const float TimeSlack = 1e-4f;
		readonly object m_target;
		float m_duration;
		bool m_isFrom;
		TweenParms m_parms;
		List<PropTween> m_props = new List<PropTween>();
		float m_delayLeft;
		float m_elapsed;
		bool m_started;

		internal Tweener(object target, float duration, TweenParms parms, bool isFrom)
		{
			m_target = target;
			Begin(duration, parms, isFrom);
		}

		public object target { get { return m_target; } }
		public float duration { get { return m_duration; } }
		public float elapsed { get { return m_elapsed; } }

		public bool IsTweening(object target)
		{
			return ReferenceEquals(target, m_target) && IsRunning;
		}

		public void ResetAndChangeParms(TweenType tweenType, float newDuration, TweenParms newParms)
		{
			m_killed = false;
			Begin(newDuration, newParms, tweenType == TweenType.From);
			HOTween.Add(this);
		}

		public override void Complete()
		{
			if (m_killed || m_isComplete || m_parms.m_loops < 0) return;
			if (TargetDestroyed) { Kill(); return; }
			if (!Start()) return;
			Finish();
		}

		internal bool IsRunning { get { return !m_killed && !m_isComplete && !m_isPaused; } }

		internal bool TargetDestroyed { get { return m_target == null || (m_target is UnityEngine.Object o && !o); } }

		void Begin(float duration, TweenParms parms, bool isFrom)
		{
			m_duration = duration;
			m_parms = parms ?? new TweenParms();
			m_isFrom = isFrom;
			m_id = m_parms.m_id;
			m_intId = m_parms.m_intId;
			m_delayLeft = m_parms.m_delay;
			m_elapsed = 0f;
			m_completedLoops = 0;
			m_isComplete = false;
			m_isPaused = false;
			m_started = false;
			m_props = new List<PropTween>();
			foreach (TweenParms.PropSpec spec in m_parms.m_props)
			{
				PropTween p = PropTween.Create(m_target, spec);
				if (p != null) m_props.Add(p);
			}
			// From: the target jumps to the given values now, and tweens back to where it was.
			if (m_isFrom && !TargetDestroyed)
				foreach (PropTween p in m_props.ToArray())
				{
					if (p.Setup(true)) p.Apply(0f, 0f);
					else m_props.Remove(p);
				}
		}

		// Takes the start values (after the delay) and fires OnStart; false if the tween could not start.
		bool Start()
		{
			if (m_started) return true;
			m_started = true;
			if (!m_isFrom)
				foreach (PropTween p in m_props.ToArray())
					if (!p.Setup(false)) m_props.Remove(p);
			Call(m_parms.m_onStart);
			return !m_killed;
		}

		internal override void Update(float deltaTime)
		{
			if (!IsRunning) return;
			if (TargetDestroyed) { Kill(); return; }
			if (m_delayLeft > 0f)
			{
				m_delayLeft -= deltaTime;
				if (m_delayLeft > 0f) return;
				deltaTime = -m_delayLeft;
				m_delayLeft = 0f;
			}
			if (!Start() || !IsRunning) return;
			m_elapsed += deltaTime;
			int loops = m_parms.m_loops == 0 ? 1 : m_parms.m_loops;
			// A little slack, so that 60 frames of 1/60 s (summed in floats) end a 1 s loop.
			if (m_duration <= 0f || (loops > 0 && m_elapsed >= m_duration * loops - TimeSlack))
			{
				Finish();
				return;
			}
			int loop = (int)((m_elapsed + TimeSlack) / m_duration);
			Goto(loop, Mathf.Clamp01((m_elapsed - loop * m_duration) / m_duration));
			Call(m_parms.m_onUpdate);
			while (m_completedLoops < loop && IsRunning)
			{
				m_completedLoops++;
				Call(m_parms.m_onStepComplete);
			}
		}

		// Puts the properties where they are at time t (0..1) of the given loop.
		void Goto(int loop, float t)
		{
			float offset = 0f;
			switch (m_parms.m_loopType)
			{
				case LoopType.Yoyo: if (loop % 2 == 1) t = 1f - t; break;
				case LoopType.Incremental: offset = loop; break;
			}
			foreach (PropTween p in m_props)
				p.Apply(offset, Easing.Evaluate(m_parms.m_easeType, m_parms.m_easeCurve, t));
		}

		void Finish()
		{
			int loops = m_parms.m_loops <= 0 ? 1 : m_parms.m_loops;
			if (m_parms.m_loopType == LoopType.Yoyo) Goto(loops - 1, 1f);
			else Goto(m_parms.m_loopType == LoopType.Incremental ? loops - 1 : 0, 1f);
			m_elapsed = m_duration * loops;
			Call(m_parms.m_onUpdate);
			while (m_completedLoops < loops && !m_killed)
			{
				m_completedLoops++;
				Call(m_parms.m_onStepComplete);
			}
			if (m_killed) return;
			m_isComplete = true;
			Call(m_parms.m_onComplete);
			HOTween.Remove(this);
		}

		static void Call(TweenDelegate.TweenCallback callback)
		{
			if (callback == null) return;
			try { callback(); }
			catch (Exception e) { Debug.LogException(e); }
		}
	}

	// One property of a tween: how to read and write it, and its start and change as floats.
	internal sealed class PropTween
	{
		enum Kind { Float, Int, Vector2, Vector3, Vector4, Color, Euler }

		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		object m_target;
		string m_name;
		object m_endValue;
		bool m_isRelative;
		PlugSetColor m_plug;
		PropertyInfo m_property;
		FieldInfo m_field;
		Kind m_kind;
		float[] m_start;
		float[] m_change;

		internal static PropTween Create(object target, TweenParms.PropSpec spec)
		{
			PropTween p = new PropTween { m_target = target, m_name = spec.name, m_endValue = spec.endValue, m_isRelative = spec.isRelative };
			if (spec.endValue is PlugSetColor plug)
			{
				if (!(target is Material))
				{
					Debug.LogWarning("HOTween: PlugSetColor needs a Material target, not " + target);
					return null;
				}
				p.m_plug = plug;
				p.m_kind = Kind.Color;
				p.m_endValue = plug.m_endValue;
				return p;
			}
			Type memberType = null;
			for (Type t = target.GetType(); t != null && memberType == null; t = t.BaseType)
			{
				PropertyInfo prop = t.GetProperty(spec.name, Flags | BindingFlags.DeclaredOnly);
				if (prop != null && prop.CanRead && prop.CanWrite && prop.GetIndexParameters().Length == 0)
				{
					p.m_property = prop;
					memberType = prop.PropertyType;
					break;
				}
				FieldInfo field = t.GetField(spec.name, Flags | BindingFlags.DeclaredOnly);
				if (field != null && !field.IsInitOnly)
				{
					p.m_field = field;
					memberType = field.FieldType;
				}
			}
			if (memberType == null)
			{
				Debug.LogWarning("HOTween: " + target.GetType().Name + " has no writable property or field \"" + spec.name + "\"");
				return null;
			}
			// This stub accepts only float, double, int, Vector2, Vector3, Vector4, Color and
			// Quaternion members, and gives a warning and null for any other. HOTween also tweens
			// other types through its plugins, such as strings and Rects.
			if (memberType == typeof(float) || memberType == typeof(double)) p.m_kind = Kind.Float;
			else if (memberType == typeof(int)) p.m_kind = Kind.Int;
			else if (memberType == typeof(Vector2)) p.m_kind = Kind.Vector2;
			else if (memberType == typeof(Vector3)) p.m_kind = Kind.Vector3;
			else if (memberType == typeof(Vector4)) p.m_kind = Kind.Vector4;
			else if (memberType == typeof(Color)) p.m_kind = Kind.Color;
			else if (memberType == typeof(Quaternion)) p.m_kind = Kind.Euler;
			else
			{
				Debug.LogWarning("HOTween: can't tween \"" + spec.name + "\" of type " + memberType.Name);
				return null;
			}
			return p;
		}

		// Reads the current value and works out start and change (From: start at the given value, end at the current).
		internal bool Setup(bool isFrom)
		{
			float[] current;
			float[] end;
			try
			{
				current = ToFloats(Get());
				end = EndFloats(current);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return false;
			}
			if (end == null)
			{
				string given = m_endValue == null ? "null" : m_endValue.GetType().Name;
				Debug.LogWarning("HOTween: can't tween \"" + m_name + "\" (" + m_kind + ") to a " + given);
				return false;
			}
			m_start = isFrom ? end : current;
			m_change = new float[current.Length];
			for (int i = 0; i < current.Length; i++)
				m_change[i] = isFrom ? current[i] - end[i] : end[i] - current[i];
			return true;
		}

		// Writes start + change * (offset + eased).
		internal void Apply(float offset, float eased)
		{
			float[] v = new float[m_start.Length];
			for (int i = 0; i < v.Length; i++) v[i] = m_start[i] + m_change[i] * (offset + eased);
			Set(FromFloats(v));
		}

		object Get()
		{
			if (m_plug != null) return ((Material)m_target).GetColor(m_plug.m_propertyName);
			object value = m_property != null ? m_property.GetValue(m_target) : m_field.GetValue(m_target);
			return m_kind == Kind.Euler ? ((Quaternion)value).eulerAngles : value;
		}

		void Set(object value)
		{
			if (m_plug != null) { ((Material)m_target).SetColor(m_plug.m_propertyName, (Color)value); return; }
			if (m_kind == Kind.Float && (m_property?.PropertyType ?? m_field.FieldType) == typeof(double))
				value = (double)(float)value;
			if (m_property != null) m_property.SetValue(m_target, value);
			else m_field.SetValue(m_target, value);
		}

		float[] ToFloats(object value)
		{
			switch (value)
			{
				case Vector2 v2: return new[] { v2.x, v2.y };
				case Vector3 v3: return new[] { v3.x, v3.y, v3.z };
				case Vector4 v4: return new[] { v4.x, v4.y, v4.z, v4.w };
				case Color c: return new[] { c.r, c.g, c.b, c.a };
				default: return new[] { Convert.ToSingle(value) };
			}
		}

		object FromFloats(float[] v)
		{
			switch (m_kind)
			{
				case Kind.Float: return v[0];
				case Kind.Int: return (int)Math.Round(v[0]);
				case Kind.Vector2: return new Vector2(v[0], v[1]);
				case Kind.Vector3: return new Vector3(v[0], v[1], v[2]);
				case Kind.Vector4: return new Vector4(v[0], v[1], v[2], v[3]);
				case Kind.Color: return new Color(v[0], v[1], v[2], v[3]);
				default: return Quaternion.Euler(v[0], v[1], v[2]);
			}
		}

		// The end value as floats of this kind, or null if the given value doesn't fit.
		float[] EndFloats(float[] current)
		{
			object e = m_endValue;
			float[] end;
			switch (m_kind)
			{
				case Kind.Float:
				case Kind.Int:
					if (!(e is float || e is int || e is double || e is long)) return null;
					end = new[] { Convert.ToSingle(e) };
					break;
				case Kind.Vector2:
					if (e is Vector3 v3to2) e = (Vector2)v3to2;
					if (!(e is Vector2)) return null;
					end = ToFloats(e);
					break;
				case Kind.Vector3:
					if (e is Vector2 v2to3) e = (Vector3)v2to3;
					if (!(e is Vector3)) return null;
					end = ToFloats(e);
					break;
				case Kind.Vector4:
				case Kind.Color:
					if (e is Color c) e = (Vector4)c;
					if (!(e is Vector4)) return null;
					end = ToFloats(e);
					break;
				default:
					if (e is Vector3 euler)
						end = ToFloats(euler);
					else if (e is Quaternion q)
					{
						// A rotation: each euler angle moves the short way round (relative: by the rotation's own angles).
						float[] angles = ToFloats(q.eulerAngles);
						end = new float[3];
						for (int i = 0; i < 3; i++)
							end[i] = m_isRelative ? WrapAngle(angles[i]) : current[i] + WrapAngle(angles[i] - current[i]);
						return m_isRelative ? Add(current, end) : end;
					}
					else return null;
					break;
			}
			return m_isRelative ? Add(current, end) : end;
		}

		static float[] Add(float[] a, float[] b)
		{
			float[] r = new float[a.Length];
			for (int i = 0; i < a.Length; i++) r[i] = a[i] + b[i];
			return r;
		}

		static float WrapAngle(float a)
		{
			a %= 360f;
			if (a > 180.01f) a -= 360f;
			else if (a <= -179.99f) a += 360f;
			return a;
		}
	}
}
