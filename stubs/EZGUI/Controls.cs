// Replacement for EZ GUI's controls (the Unity UI library is not available on .NET): buttons, state toggles, radio
// buttons, sliders with their knob, text fields and scroll lists, driven by the UIManager's pointer events; a control
// calls its input delegates, then scriptWithMethodToInvoke.Invoke(methodToInvoke, delay) at its whenToInvoke event.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Controls here only keep their state, call their delegates and call methodToInvoke in answer to
/// the UIManager's pointer events; unlike EZ GUI's controls, none changes what is drawn on screen
/// when its state changes.
/// </summary>
public abstract class AutoSpriteControlBase : AutoSpriteBase, IUIObject
{
	internal static readonly HashSet<AutoSpriteControlBase> s_live = new HashSet<AutoSpriteControlBase>();

	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	public POINTER_INFO.INPUT_EVENT whenToInvoke = POINTER_INFO.INPUT_EVENT.TAP;
	public float delay;
	public SpriteText spriteText;
	[SerializeField] protected bool m_controlIsEnabled = true;

	[NonSerialized] protected EZInputDelegate m_inputDelegate;
	[NonSerialized] protected EZValueChangedDelegate m_changeDelegate;

	public virtual bool controlIsEnabled { get { return m_controlIsEnabled; } set { m_controlIsEnabled = value; } }
	public virtual string Text
	{
		get { return spriteText != null ? spriteText.Text : ""; }
		set { if (spriteText != null) spriteText.Text = value; }
	}

	protected virtual void OnEnable() { s_live.Add(this); }
	protected virtual void OnDisable() { s_live.Remove(this); }

	public override void Hide(bool tf)
	{
		base.Hide(tf);
		if (spriteText != null) spriteText.Hide(tf);
	}

	public void AddInputDelegate(EZInputDelegate del) { m_inputDelegate += del; }
	public void SetInputDelegate(EZInputDelegate del) { m_inputDelegate = del; }
	public void SetValueChangedDelegate(EZValueChangedDelegate del) { m_changeDelegate = del; }

	// An event from the UIManager: the input delegates first (they may change the event), then the control's own
	// handling. A disabled or hidden control only lets its delegates see the pointer leave (MOVE_OFF, RELEASE_OFF).
	public virtual void OnInput(ref POINTER_INFO ptr)
	{
		if (!controlIsEnabled || IsHidden())
		{
			bool leaving = ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF;
			if (leaving && m_inputDelegate != null) m_inputDelegate(ref ptr);
			return;
		}
		if (m_inputDelegate != null) m_inputDelegate(ref ptr);
		HandleInput(ref ptr);
	}

	protected virtual void HandleInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt == whenToInvoke) OnInvokeEvent();
	}

	protected virtual void OnInvokeEvent()
	{
		if (m_changeDelegate != null) m_changeDelegate(this);
		InvokeMethod();
	}

	protected void InvokeMethod()
	{
		if (scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke))
			scriptWithMethodToInvoke.Invoke(methodToInvoke, delay);
	}
}

public class UIButton : AutoSpriteControlBase
{
	public enum CONTROL_STATE { NORMAL, OVER, ACTIVE, DISABLED }

	[NonSerialized] CONTROL_STATE m_state;

	public CONTROL_STATE controlState { get { return m_controlIsEnabled ? m_state : CONTROL_STATE.DISABLED; } }
	public override bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set { m_controlIsEnabled = value; m_state = value ? CONTROL_STATE.NORMAL : CONTROL_STATE.DISABLED; }
	}

	public void SetControlState(CONTROL_STATE s) { m_state = s; }

	/// <summary>
	/// A state change only sets m_state; EZ GUI's UIButton also switches the sprite or animation it
	/// shows for NORMAL, OVER, ACTIVE and DISABLED.
	/// </summary>
	protected override void HandleInput(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.MOVE: if (m_state != CONTROL_STATE.ACTIVE) m_state = CONTROL_STATE.OVER; break;
			case POINTER_INFO.INPUT_EVENT.MOVE_OFF: case POINTER_INFO.INPUT_EVENT.RELEASE_OFF: m_state = CONTROL_STATE.NORMAL; break;
			case POINTER_INFO.INPUT_EVENT.PRESS: case POINTER_INFO.INPUT_EVENT.DRAG: m_state = CONTROL_STATE.ACTIVE; break;
			case POINTER_INFO.INPUT_EVENT.RELEASE: case POINTER_INFO.INPUT_EVENT.TAP: m_state = CONTROL_STATE.OVER; break;
		}
		base.HandleInput(ref ptr);
	}
}

// A slider's knob: a button of its own that drags its slider.
public class UIScrollKnob : UIButton
{
	[SerializeField] internal UISlider m_slider;

	public override void SetSize(float w, float h)
	{
		base.SetSize(w, h);
		BoxCollider box = GetComponent<BoxCollider>();
		if (box != null) box.size = new Vector3(w, h, box.size.z);
	}

	protected override void HandleInput(ref POINTER_INFO ptr)
	{
		base.HandleInput(ref ptr);
		if (m_slider != null) m_slider.OnInput(ref ptr);
	}
}

public class UIStateToggleBtn : AutoSpriteControlBase
{
	public string[] states = { "On", "Off" };
	public int defaultState;

	[NonSerialized] int m_state = -1;

	public int StateNum { get { return m_state >= 0 ? m_state : defaultState; } }
	public string StateName { get { int s = StateNum; return states != null && s >= 0 && s < states.Length ? states[s] : ""; } }

	protected override void Start()
	{
		base.Start();
		if (m_state < 0) SetToggleState(defaultState);
	}

	public void SetToggleState(int s)
	{
		m_state = Mathf.Max(0, s);
		if (states != null && m_state < states.Length) PlayAnim(states[m_state]);
	}

	public void SetToggleState(string stateName)
	{
		int s = states != null ? Array.IndexOf(states, stateName) : -1;
		if (s < 0) Debug.LogWarning("UIStateToggleBtn " + name + " has no state named " + stateName);
		else SetToggleState(s);
	}

	public int ToggleState()
	{
		SetToggleState((StateNum + 1) % Math.Max(1, states != null ? states.Length : 1));
		return StateNum;
	}

	protected override void HandleInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) ToggleState();
		base.HandleInput(ref ptr);
	}
}

public class UIRadioBtn : AutoSpriteControlBase
{
	static readonly List<UIRadioBtn> s_all = new List<UIRadioBtn>();

	public int radioGroup;
	public bool defaultValue;

	[NonSerialized] bool m_value, m_valueSet;

	public bool Value
	{
		get { return m_valueSet ? m_value : defaultValue; }
		set
		{
			m_value = value;
			m_valueSet = true;
			if (!value) return;
			s_all.RemoveAll(r => r == null);
			foreach (UIRadioBtn r in s_all)
				if (!ReferenceEquals(r, this) && r.radioGroup == radioGroup) { r.m_value = false; r.m_valueSet = true; }
		}
	}

	protected override void Awake() { base.Awake(); if (!s_all.Contains(this)) s_all.Add(this); }
	protected virtual void OnDestroy() { s_all.Remove(this); }

	protected override void Start()
	{
		base.Start();
		if (!m_valueSet && defaultValue) Value = true;
	}

	protected override void HandleInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt == whenToInvoke) Value = true;
		base.HandleInput(ref ptr);
	}
}

// A slider: Value 0..1 along its width (less stopKnobFromEdge at each end), set by pressing or dragging on it or its knob.
public class UISlider : AutoSpriteControlBase
{
	public float defaultValue;
	public Vector2 knobSize = new Vector2(20f, 20f);
	public float stopKnobFromEdge;
	public float knobZ = -0.1f;

	[NonSerialized] float m_value;
	[NonSerialized] bool m_valueSet;
	[NonSerialized] UIScrollKnob m_knob;

	public float Value
	{
		get { return m_valueSet ? m_value : defaultValue; }
		set { SetValue(value, true); }
	}

	protected override void Start()
	{
		base.Start();
		if (!m_valueSet) SetValue(defaultValue, false);
		GetKnob();
		PlaceKnob();
	}

	void SetValue(float v, bool notify)
	{
		v = Mathf.Clamp01(v);
		bool changed = !m_valueSet || v != m_value;
		m_value = v;
		m_valueSet = true;
		PlaceKnob();
		if (changed && notify && m_changeDelegate != null) m_changeDelegate(this);
	}

	// The knob is a child made on first need (or the one a copy brought along).
	public UIScrollKnob GetKnob()
	{
		if (m_knob != null) return m_knob;
		UIScrollKnob[] knobs = GetComponentsInChildren<UIScrollKnob>(true);
		m_knob = knobs.Length > 0 ? knobs[0] : null;
		if (m_knob == null && !gameObject.isPrefab)
		{
			GameObject go = new GameObject(name + " - Knob");
			go.layer = gameObject.layer;
			go.transform.parent = transform;
			go.transform.localPosition = new Vector3(0f, 0f, knobZ);
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;
			go.AddComponent<BoxCollider>();
			m_knob = go.AddComponent<UIScrollKnob>();
			m_knob.SetSize(knobSize.x, knobSize.y);
		}
		if (m_knob != null)
		{
			m_knob.m_slider = this;
			if (IsHidden() && !m_knob.IsHidden()) m_knob.Hide(true);
		}
		PlaceKnob();
		return m_knob;
	}

	public override void SetSize(float w, float h)
	{
		base.SetSize(w, h);
		PlaceKnob();
	}

	public override void Hide(bool tf)
	{
		base.Hide(tf);
		if (m_knob != null) m_knob.Hide(tf);
	}

	float Travel { get { return width - 2f * stopKnobFromEdge; } }

	void PlaceKnob()
	{
		if (m_knob == null || Travel <= 0f) return;
		float x = -width * 0.5f + stopKnobFromEdge + Value * Travel;
		m_knob.transform.localPosition = new Vector3(x, 0f, m_knob.transform.localPosition.z);
	}

	protected override void HandleInput(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.PRESS: case POINTER_INFO.INPUT_EVENT.DRAG:
				if (m_knob != null) m_knob.SetControlState(UIButton.CONTROL_STATE.ACTIVE);
				FollowPointer(ptr);
				break;
			case POINTER_INFO.INPUT_EVENT.RELEASE: case POINTER_INFO.INPUT_EVENT.TAP: case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
				if (m_knob != null) m_knob.SetControlState(UIButton.CONTROL_STATE.NORMAL);
				break;
		}
		base.HandleInput(ref ptr);
	}

	protected override void OnInvokeEvent() { InvokeMethod(); }

	// Where the pointer's ray meets the slider's plane, along its width.
	void FollowPointer(POINTER_INFO ptr)
	{
		if (ptr.camera == null || Travel <= 0f) return;
		Vector3 n = transform.forward, dir = ptr.ray.direction;
		float denom = Vector3.Dot(dir, n);
		if (Mathf.Abs(denom) < 1e-6f) return;
		Vector3 point = ptr.ray.origin + dir * (Vector3.Dot(transform.position - ptr.ray.origin, n) / denom);
		float x = transform.InverseTransformPoint(point).x;
		SetValue((x + width * 0.5f - stopKnobFromEdge) / Travel, true);
	}
}

// A one-line text field: focused by a press (or UIManager.FocusObject), takes typed text, commits on Return.
public class UITextField : AutoSpriteControlBase, IKeyFocusable
{
	public string text = "";
	public int maxLength;

	[NonSerialized] EZKeyboardCommitDelegate m_commitDelegate;
	[NonSerialized] bool m_focused;

	public override string Text
	{
		get { return text; }
		set
		{
			text = value ?? "";
			if (maxLength > 0 && text.Length > maxLength) text = text.Substring(0, maxLength);
			if (spriteText != null) spriteText.Text = text;
		}
	}

	public string Content { get { return text; } }

	protected override void Start()
	{
		base.Start();
		if (spriteText != null) spriteText.Text = text;
	}

	public void AddCommitDelegate(EZKeyboardCommitDelegate del) { m_commitDelegate += del; }

	public void GotFocus() { m_focused = true; }
	public void LostFocus() { m_focused = false; }

	public void TakeInput(string typed)
	{
		if (!controlIsEnabled || IsHidden()) return;
		string t = text ?? "";
		foreach (char c in typed)
		{
			if (c == '\b') { if (t.Length > 0) t = t.Substring(0, t.Length - 1); }
			else if (!char.IsControl(c) && (maxLength <= 0 || t.Length < maxLength)) t += c;
		}
		if (t == text) return;
		Text = t;
		if (m_changeDelegate != null) m_changeDelegate(this);
	}

	// Return: the commit delegates, then methodToInvoke; the field gives up the focus.
	public void Commit()
	{
		if (!controlIsEnabled || IsHidden()) return;
		if (m_commitDelegate != null) m_commitDelegate(this);
		InvokeMethod();
		UIManager m = UIManager.Existing;
		if (m != null && ReferenceEquals(m.FocusObject, this)) m.FocusObject = null;
	}

	protected override void HandleInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS) UIManager.instance.FocusObject = this;
		base.HandleInput(ref ptr);
	}

	protected override void OnInvokeEvent() { }

	protected override void OnDisable()
	{
		base.OnDisable();
		UIManager m = UIManager.Existing;
		if (m != null && ReferenceEquals(m.m_focus, this)) m.FocusObject = null;
	}
}

// A list of items (GameObjects) placed one after another from the top (or left) of its viewable area.
public class UIScrollList : MonoBehaviour
{
	public enum ORIENTATION { HORIZONTAL, VERTICAL }

	public ORIENTATION orientation = ORIENTATION.VERTICAL;
	public Vector2 viewableArea;
	public float itemSpacing;

	[NonSerialized] readonly List<GameObject> m_items = new List<GameObject>();

	public int Count { get { return m_items.Count; } }

	public void AddItem(GameObject item) { InsertItem(item, m_items.Count); }
	public void InsertItem(GameObject item, int index)
	{
		item.transform.parent = transform;
		m_items.Insert(Mathf.Clamp(index, 0, m_items.Count), item);
		PositionItems();
	}

	public void ClearList(bool destroy)
	{
		if (destroy) foreach (GameObject item in m_items) if (item) Destroy(item);
		m_items.Clear();
	}

	public void PositionItems()
	{
		m_items.RemoveAll(i => i == null);
		bool vertical = orientation == ORIENTATION.VERTICAL;
		float pos = vertical ? viewableArea.y * 0.5f : -viewableArea.x * 0.5f;
		foreach (GameObject item in m_items)
		{
			SpriteRoot s = item.GetComponent<SpriteRoot>();
			float extent = s != null ? (vertical ? s.height : s.width) : 0f;
			Vector3 p = item.transform.localPosition;
			if (vertical) { p.x = 0f; p.y = pos - extent * 0.5f; pos -= extent + itemSpacing; }
			else { p.y = 0f; p.x = pos + extent * 0.5f; pos += extent + itemSpacing; }
			item.transform.localPosition = p;
		}
	}
}
