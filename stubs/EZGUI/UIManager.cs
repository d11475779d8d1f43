// Replacement for EZ GUI's UIManager and pointer events (the Unity UI library is not available on .NET): the pointer
// over the UI cameras becomes POINTER_INFO events for the control under it, typed keys go to the focused text field.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

public struct POINTER_INFO
{
	public enum INPUT_EVENT { NO_CHANGE, PRESS, RELEASE, TAP, MOVE, MOVE_OFF, RELEASE_OFF, DRAG }

	public INPUT_EVENT evt;
	public Vector3 devicePos;
	public Vector3 origPos;
	public Vector3 inputDelta;
	public Ray ray;
	public RaycastHit hitInfo;
	public Camera camera;
	public IUIObject targetObj;
	public bool isTap;
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);
public delegate void EZValueChangedDelegate(IUIObject obj);
public delegate void EZKeyboardCommitDelegate(IKeyFocusable control);

// What the UIManager sends pointer events to.
public interface IUIObject
{
	bool controlIsEnabled { get; set; }
	GameObject gameObject { get; }
	Transform transform { get; }
	string name { get; set; }
	bool IsHidden();
	void OnInput(ref POINTER_INFO ptr);
}

// What takes the typed keys while it has the focus.
public interface IKeyFocusable
{
	string Content { get; }
	void GotFocus();
	void LostFocus();
	void TakeInput(string typed);
	void Commit();
}

[Serializable]
public class EZCameraSettings
{
	public Camera camera;
	public LayerMask mask = -1;
	public float rayDepth = Mathf.Infinity;
}

public class UIManager : MonoBehaviour
{
	static UIManager s_instance;

	public List<EZCameraSettings> uiCameras = new List<EZCameraSettings>();
	public bool blockInput;
	public float dragThreshold = 8f;

	[NonSerialized] internal IKeyFocusable m_focus;
	[NonSerialized] IUIObject m_over, m_pressed;
	[NonSerialized] Camera m_pressCamera;
	[NonSerialized] Vector3 m_lastPos, m_pressPos;
	[NonSerialized] bool m_hasLast, m_dragged;

	public static UIManager instance
	{
		get
		{
			if (s_instance == null) s_instance = FindObjectOfType<UIManager>();
			if (s_instance == null)
			{
				bool prefabMode = Engine.PrefabMode;
				Engine.PrefabMode = false;
				try { s_instance = new GameObject("UIManager").AddComponent<UIManager>(); }
				finally { Engine.PrefabMode = prefabMode; }
			}
			return s_instance;
		}
	}

	// The UIManager if there is one (none is made).
	internal static UIManager Existing { get { return s_instance ? s_instance : FindObjectOfType<UIManager>(); } }

	protected virtual void Awake() { if (s_instance == null) s_instance = this; }
	protected virtual void OnDestroy() { if (ReferenceEquals(s_instance, this)) s_instance = null; }

	public IKeyFocusable FocusObject
	{
		get { return Alive(m_focus) ? m_focus : null; }
		set
		{
			if (ReferenceEquals(m_focus, value)) return;
			IKeyFocusable old = m_focus;
			m_focus = value;
			if (old != null) Safe(old.LostFocus);
			if (value != null) Safe(value.GotFocus);
		}
	}

	#region CAMERAS
	public void AddCamera(Camera cam, int mask, float depth, int index)
	{
		if (uiCameras.Count == 0)
			foreach (Camera c in Camera.allCameras.Where(c => c != cam).OrderByDescending(c => c.depth))
				uiCameras.Add(new EZCameraSettings { camera = c, mask = c.cullingMask, rayDepth = c.farClipPlane });
		uiCameras.Insert(Mathf.Clamp(index, 0, uiCameras.Count), new EZCameraSettings { camera = cam, mask = mask, rayDepth = depth });
	}

	public void RemoveCamera(int index)
	{
		if (index >= 0 && index < uiCameras.Count) uiCameras.RemoveAt(index);
	}

	// The cameras the pointer goes through, highest depth first: the added ones, or every camera of the scene.
	IEnumerable<EZCameraSettings> Cameras()
	{
		List<EZCameraSettings> list = uiCameras.Where(s => s != null && s.camera && s.camera.enabled && s.camera.gameObject.activeInHierarchy).ToList();
		if (list.Count == 0) return SceneCameras();
		return list.OrderByDescending(s => s.camera.depth);
	}

	static IEnumerable<EZCameraSettings> SceneCameras()
	{
		return Camera.allCameras.OrderByDescending(c => c.depth).Select(c => new EZCameraSettings { camera = c, mask = c.cullingMask, rayDepth = c.farClipPlane });
	}
	#endregion

	#region PICKING
	// The control whose collider is hit first through the UI cameras at a screen point (null if none).
	public static IUIObject ControlAt(Vector3 screenPos)
	{
		UIManager m = s_instance;
		return Pick(m ? m.Cameras() : SceneCameras(), screenPos, out RaycastHit hit, out Camera cam, out Ray ray);
	}

	// The control a collider belongs to: on its object or a parent.
	public static IUIObject ControlOf(Collider c)
	{
		for (Transform t = c ? c.transform : null; t != null; t = t.parent)
			foreach (MonoBehaviour mb in t.GetComponents<MonoBehaviour>())
				if (mb is IUIObject ui) return ui;
		return null;
	}

	// The first camera whose ray hits anything decides: its nearest collider's control, or none.
	static IUIObject Pick(IEnumerable<EZCameraSettings> cameras, Vector3 pos, out RaycastHit hitInfo, out Camera camera, out Ray ray)
	{
		foreach (EZCameraSettings s in cameras)
		{
			if (!s.camera.pixelRect.Contains(pos)) continue;
			Ray r = s.camera.ScreenPointToRay(pos);
			RaycastHit[] hits = Physics.RaycastAll(r, s.rayDepth, s.mask);
			if (hits.Length == 0) continue;
			hitInfo = hits[0]; camera = s.camera; ray = r;
			return ControlOf(hits[0].collider);
		}
		hitInfo = default(RaycastHit); camera = null; ray = default(Ray);
		return null;
	}
	#endregion

	#region INPUT
	static bool Alive(object o)
	{
		return o is Component c && c && c.gameObject.activeInHierarchy;
	}

	static void Safe(Action a)
	{
		try { a(); }
		catch (Exception e) { Engine.ReportException(e); }
	}

	void Send(IUIObject target, POINTER_INFO.INPUT_EVENT evt, POINTER_INFO ptr)
	{
		if (!Alive(target)) return;
		ptr.evt = evt;
		ptr.targetObj = target;
		ptr.isTap = evt == POINTER_INFO.INPUT_EVENT.TAP;
		try { target.OnInput(ref ptr); }
		catch (Exception e) { Engine.ReportException(e); }
	}

	// One frame of pointer and keyboard: before the scripts' Update.
	internal void ProcessInput()
	{
		if (!enabled || !gameObject.activeInHierarchy || blockInput) return;
		Vector3 pos = Input.mousePosition;
		Vector3 delta = m_hasLast ? pos - m_lastPos : Vector3.zero;
		bool moved = m_hasLast && delta != Vector3.zero;
		m_lastPos = pos;
		m_hasLast = true;
		if (!Alive(m_over)) m_over = null;
		if (!Alive(m_pressed)) m_pressed = null;

		IUIObject hit = Pick(Cameras(), pos, out RaycastHit hitInfo, out Camera cam, out Ray ray);
		POINTER_INFO ptr = new POINTER_INFO { devicePos = pos, inputDelta = delta, hitInfo = hitInfo, camera = cam, ray = ray, origPos = m_pressPos };
		if (cam == null && m_pressCamera)
		{
			ptr.camera = m_pressCamera;
			ptr.ray = m_pressCamera.ScreenPointToRay(pos);
		}

		bool down = Input.GetMouseButtonDown(0), held = Input.GetMouseButton(0), up = Input.GetMouseButtonUp(0);
		if (down)
		{
			Hover(hit, false, ptr);
			m_pressPos = ptr.origPos = pos;
			m_dragged = false;
			m_pressed = hit;
			m_pressCamera = cam;
			if (!ReferenceEquals(FocusObject, hit)) FocusObject = hit as IKeyFocusable;
			if (hit != null) Send(hit, POINTER_INFO.INPUT_EVENT.PRESS, ptr);
		}
		else if (held)
		{
			if (m_pressed != null && moved)
			{
				if ((pos - m_pressPos).magnitude > dragThreshold) m_dragged = true;
				Send(m_pressed, POINTER_INFO.INPUT_EVENT.DRAG, ptr);
			}
		}
		else if (up)
		{
			IUIObject pressed = m_pressed;
			m_pressed = null;
			m_pressCamera = null;
			if (pressed != null)
			{
				bool over = ReferenceEquals(hit, pressed);
				Send(pressed, over ? (m_dragged ? POINTER_INFO.INPUT_EVENT.RELEASE : POINTER_INFO.INPUT_EVENT.TAP) : POINTER_INFO.INPUT_EVENT.RELEASE_OFF, ptr);
				m_over = over ? pressed : null;
			}
		}
		else Hover(hit, moved, ptr);

		Keys();
	}

	// MOVE_OFF to the control the pointer left, MOVE to the one it is over (entered, or moved on).
	void Hover(IUIObject hit, bool moved, POINTER_INFO ptr)
	{
		if (!ReferenceEquals(hit, m_over))
		{
			IUIObject left = m_over;
			m_over = hit;
			if (left != null) Send(left, POINTER_INFO.INPUT_EVENT.MOVE_OFF, ptr);
			if (hit != null) Send(hit, POINTER_INFO.INPUT_EVENT.MOVE, ptr);
		}
		else if (hit != null && moved) Send(hit, POINTER_INFO.INPUT_EVENT.MOVE, ptr);
	}

	// The typed text goes to the focused field (Backspace deletes); Return commits it.
	void Keys()
	{
		IKeyFocusable focus = FocusObject;
		if (focus == null) return;
		bool commit = Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter);
		string typed = Input.GetKeyDown(KeyCode.Backspace) && Input.inputString.IndexOf('\b') < 0 ? "\b" : "";
		foreach (char c in Input.inputString)
		{
			if (c == '\n' || c == '\r') commit = true;
			else typed += c;
		}
		if (typed.Length > 0) Safe(() => focus.TakeInput(typed));
		if (commit) Safe(focus.Commit);
	}
	#endregion

	#region FRAME
	[ModuleInitializer]
	internal static void Hook()
	{
		Engine.BeforeUpdate += Frame;
		Engine.OnReset += () => { s_instance = null; EZTransition.StopAll(); AutoSpriteControlBase.s_live.Clear(); };
	}

	// Each frame, before the scripts' Update: the running transitions advance, then the pointer and keys are read
	// (a UIManager is made when some control is live and none exists).
	static void Frame()
	{
		EZTransition.AdvanceAll(Time.unscaledDeltaTime);
		if (AutoSpriteControlBase.s_live.Count > 0 || s_instance) instance.ProcessInput();
	}
	#endregion
}
