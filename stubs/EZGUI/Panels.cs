// Replacement for EZ GUI's panels and transitions (the Unity UI library is not available on .NET): a panel has a
// transition for each SHOW_MODE; a transition fires its start delegates, runs over its duration in real time (moving
// the panel between vec and vec2, fading its sprites or materials to color2), then fires its end delegates. A panel is
// made active when it starts to show and inactive when a transition that hides it ends.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only the SHOW_MODE enum is kept; EZ GUI's UIPanelManager also holds a set of panels and brings
/// them in or dismisses them by name or in order, which this empty class does not do.
/// </summary>
public class UIPanelManager : MonoBehaviour
{
	// BRING_IN, DISMISS, HideWithPreviousState and ShowPrevious are the game's own additions to EZ GUI.
	public enum SHOW_MODE { BringInForward, BringInBack, DismissForward, DismissBack, HideWithPreviousState, ShowPrevious, BRING_IN = BringInForward, DISMISS = DismissForward }
}

public static class EZAnimation
{
	/// <summary>
	/// Only three animation types are defined; EZ GUI's EZAnimation has many more, such as scaling,
	/// rotation, punch and shake effects.
	/// </summary>
	public enum ANIM_TYPE { Translate, FadeSprite, FadeMaterial }
	public enum ANIM_MODE { By, To, FromTo }
}

[Serializable]
public class AnimParams
{
	public EZAnimation.ANIM_MODE mode = EZAnimation.ANIM_MODE.FromTo;
	public float delay;
	public float duration = 0.3f;
	public Vector3 vec;
	public Vector3 vec2;
	public Color color = Color.white;
	public Color color2 = Color.white;
}

// One transition: animParams[i] animated as animationTypes[i] (an element without a type only times the transition).
[Serializable]
public class EZTransition
{
	public delegate void OnTransitionStartDelegate(EZTransition transition);
	public delegate void OnTransitionEndDelegate(EZTransition transition);

	static readonly List<EZTransition> s_running = new List<EZTransition>();

	public string name = "";
	public EZAnimation.ANIM_TYPE[] animationTypes = new EZAnimation.ANIM_TYPE[0];
	public AnimParams[] animParams = { new AnimParams() };

	[NonSerialized] UIPanelBase m_owner;
	[NonSerialized] UIPanelManager.SHOW_MODE m_mode;
	[NonSerialized] GameObject m_subject;
	[NonSerialized] OnTransitionStartDelegate m_startDelegate;
	[NonSerialized] OnTransitionEndDelegate m_endDelegate;
	[NonSerialized] float m_elapsed;
	[NonSerialized] List<Track> m_tracks;

	// What one element animates: the subject's position, or the colours of its sprites, texts or materials.
	class Track
	{
		public int index;
		public EZAnimation.ANIM_TYPE type;
		public Vector3 from, to;
		public List<KeyValuePair<UnityEngine.Object, Color>> targets = new List<KeyValuePair<UnityEngine.Object, Color>>();
		public Color toColor;
	}

	public EZTransition() { }
	public EZTransition(string name) { this.name = name; }

	public GameObject MainSubject
	{
		get { return m_subject != null ? m_subject : m_owner != null ? m_owner.gameObject : null; }
		set { m_subject = value; }
	}

	public float Duration
	{
		get
		{
			float d = 0f;
			if (animParams != null) foreach (AnimParams p in animParams) if (p != null) d = Mathf.Max(d, p.delay + p.duration);
			return d;
		}
	}

	public bool IsRunning() { return s_running.Contains(this); }

	internal void Bind(UIPanelBase owner, UIPanelManager.SHOW_MODE mode) { m_owner = owner; m_mode = mode; }

	// A copied panel's transitions start clean.
	internal void ResetRuntime(UIPanelBase owner)
	{
		m_owner = owner;
		m_subject = null;
		m_startDelegate = null;
		m_endDelegate = null;
		m_tracks = null;
	}

	public void AddTransitionStartDelegate(OnTransitionStartDelegate del) { m_startDelegate += del; }
	public void AddTransitionEndDelegate(OnTransitionEndDelegate del) { m_endDelegate += del; }
	public void RemoveTransitionEndDelegate(OnTransitionEndDelegate del) { m_endDelegate -= del; }

	// Starts (or restarts) the transition; another one running on the same panel stops.
	public void Start()
	{
		foreach (EZTransition t in s_running.ToArray())
			if (ReferenceEquals(t, this) || m_owner != null && ReferenceEquals(t.m_owner, m_owner)) s_running.Remove(t);
		if (m_owner != null) m_owner.TransitionStarting(m_mode);
		Capture();
		m_elapsed = 0f;
		Apply();
		s_running.Add(this);
		if (m_startDelegate != null) Safe(() => m_startDelegate(this));
	}

	void Capture()
	{
		m_tracks = new List<Track>();
		GameObject subject = MainSubject;
		if (subject == null || animParams == null || animationTypes == null) return;
		for (int i = 0; i < animParams.Length && i < animationTypes.Length; i++)
		{
			AnimParams p = animParams[i];
			if (p == null) continue;
			Track tr = new Track { index = i, type = animationTypes[i] };
			if (tr.type == EZAnimation.ANIM_TYPE.Translate)
			{
				Vector3 now = subject.transform.localPosition;
				tr.from = p.mode == EZAnimation.ANIM_MODE.FromTo ? p.vec : now;
				tr.to = p.mode == EZAnimation.ANIM_MODE.FromTo ? p.vec2 : p.mode == EZAnimation.ANIM_MODE.To ? p.vec : now + p.vec;
			}
			else
			{
				tr.toColor = p.mode == EZAnimation.ANIM_MODE.FromTo ? p.color2 : p.color;
				if (tr.type == EZAnimation.ANIM_TYPE.FadeSprite)
				{
					foreach (SpriteRoot s in subject.GetComponentsInChildren<SpriteRoot>(true)) tr.targets.Add(new KeyValuePair<UnityEngine.Object, Color>(s, s.color));
					foreach (SpriteText s in subject.GetComponentsInChildren<SpriteText>(true)) tr.targets.Add(new KeyValuePair<UnityEngine.Object, Color>(s, s.color));
				}
				else
					foreach (Renderer r in subject.GetComponentsInChildren<Renderer>(true))
						if (r.sharedMaterial != null) tr.targets.Add(new KeyValuePair<UnityEngine.Object, Color>(r, r.sharedMaterial.color));
				if (p.mode == EZAnimation.ANIM_MODE.FromTo)
					for (int k = 0; k < tr.targets.Count; k++) tr.targets[k] = new KeyValuePair<UnityEngine.Object, Color>(tr.targets[k].Key, p.color);
			}
			m_tracks.Add(tr);
		}
	}

	void Apply()
	{
		GameObject subject = MainSubject;
		if (subject == null || m_tracks == null) return;
		foreach (Track tr in m_tracks)
		{
			AnimParams p = animParams[tr.index];
			float t = p.duration > 0f ? Mathf.Clamp01((m_elapsed - p.delay) / p.duration) : m_elapsed >= p.delay ? 1f : 0f;
			if (tr.type == EZAnimation.ANIM_TYPE.Translate) { subject.transform.localPosition = Vector3.Lerp(tr.from, tr.to, t); continue; }
			foreach (var target in tr.targets)
			{
				Color c = Color.Lerp(target.Value, tr.toColor, t);
				if (target.Key is SpriteRoot s) { if (s) s.SetColor(c); }
				else if (target.Key is SpriteText st) { if (st) st.SetColor(c); }
				else if (target.Key is Renderer r && r) r.material.color = c;
			}
		}
	}

	void Finish()
	{
		s_running.Remove(this);
		Apply();
		if (m_owner != null) m_owner.TransitionEnded();
		if (m_endDelegate != null) Safe(() => m_endDelegate(this));
		if (m_owner != null) m_owner.FireTempDelegates(this);
	}

	static void Safe(Action a)
	{
		try { a(); }
		catch (Exception e) { Engine.ReportException(e); }
	}

	internal static void StopAll() { s_running.Clear(); }

	// Each frame: every running transition moves on by dt (real time: panels move while the game is paused).
	internal static void AdvanceAll(float dt)
	{
		foreach (EZTransition t in s_running.ToArray())
		{
			if (!s_running.Contains(t)) continue;
			if (!ReferenceEquals(t.m_owner, null) && t.m_owner == null) { s_running.Remove(t); continue; }
			t.m_elapsed += dt;
			if (t.m_elapsed >= t.Duration) t.Finish();
			else t.Apply();
		}
	}
}

public class UIPanelBase : MonoBehaviour, ICloneHook
{
	public delegate void TransitionCompleteDelegate(UIPanelBase panel, EZTransition transition);

	static readonly string[] s_modeNames = { "Bring In Forward", "Bring In Back", "Dismiss Forward", "Dismiss Back", "Hide With Previous State", "Show Previous" };

	public EZTransition[] transitions = MakeTransitions();

	[NonSerialized] TransitionCompleteDelegate m_tempDelegate;
	[NonSerialized] bool m_showingKnown, m_showing;
	[NonSerialized] bool m_previousShowing = true;

	static EZTransition[] MakeTransitions()
	{
		EZTransition[] list = new EZTransition[s_modeNames.Length];
		for (int i = 0; i < list.Length; i++) list[i] = new EZTransition(s_modeNames[i]);
		return list;
	}

	void ICloneHook.AfterClone(UnityEngine.Object copy)
	{
		UIPanelBase panel = (UIPanelBase)copy;
		if (panel.transitions != null) foreach (EZTransition t in panel.transitions) if (t != null) t.ResetRuntime(panel);
	}

	public EZTransition GetTransition(UIPanelManager.SHOW_MODE mode)
	{
		int i = (int)mode;
		if (transitions == null || transitions.Length <= i)
		{
			EZTransition[] grown = MakeTransitions();
			if (transitions != null) Array.Copy(transitions, grown, Math.Min(transitions.Length, grown.Length));
			transitions = grown;
		}
		if (transitions[i] == null) transitions[i] = new EZTransition(s_modeNames[i]);
		transitions[i].Bind(this, mode);
		return transitions[i];
	}

	public virtual void StartTransition(UIPanelManager.SHOW_MODE mode) { GetTransition(mode).Start(); }
	public virtual void BringIn() { StartTransition(UIPanelManager.SHOW_MODE.BringInForward); }
	public virtual void Dismiss() { StartTransition(UIPanelManager.SHOW_MODE.DismissForward); }

	// Called once, at the end of the next transition of this panel that completes.
	public void AddTempTransitionDelegate(TransitionCompleteDelegate del) { m_tempDelegate += del; }

	protected bool Showing { get { return m_showingKnown ? m_showing : gameObject.activeSelf; } }

	internal void TransitionStarting(UIPanelManager.SHOW_MODE mode)
	{
		bool now = Showing;
		switch (mode)
		{
			case UIPanelManager.SHOW_MODE.BringInForward: case UIPanelManager.SHOW_MODE.BringInBack: m_showing = true; break;
			case UIPanelManager.SHOW_MODE.DismissForward: case UIPanelManager.SHOW_MODE.DismissBack: m_showing = false; break;
			case UIPanelManager.SHOW_MODE.HideWithPreviousState: m_previousShowing = now; m_showing = false; break;
			case UIPanelManager.SHOW_MODE.ShowPrevious: m_showing = m_previousShowing; break;
		}
		m_showingKnown = true;
		if (m_showing && this) gameObject.SetActive(true);
	}

	internal void TransitionEnded()
	{
		if (!m_showing && this) gameObject.SetActive(false);
	}

	internal void FireTempDelegates(EZTransition t)
	{
		TransitionCompleteDelegate del = m_tempDelegate;
		m_tempDelegate = null;
		if (del == null) return;
		try { del(this, t); }
		catch (Exception e) { Engine.ReportException(e); }
	}
}

public class UIPanel : UIPanelBase { }

public class UIBistateInteractivePanel : UIPanelBase
{
	public bool IsShowing { get { return Showing; } }

	public void Reveal() { StartTransition(UIPanelManager.SHOW_MODE.BringInForward); }
	public void Hide() { StartTransition(UIPanelManager.SHOW_MODE.DismissForward); }
}
