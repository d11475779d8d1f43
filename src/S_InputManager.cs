using UnityEngine;
using System.Collections;

/*
 * Keyboard and pad navigation of the menus.
 * Each screen hands its S_ButtonMapping (SetThisButtonMapping → SetAndInitMapping): the graph of its UI elements.
 * "Horizontal"/"Vertical" walk the graph and the cursor (S_CursorManager) goes to the element reached;
 * "Select" does to the element under the cursor what a click does (press, then tap on release).
 * While a slider overrides the input (InputOverridingSlider) the horizontal axis moves its knob instead.
 * The pointer takes the cursor back as soon as it moves or clicks.
 * While a video plays (VIDEO_PLAYBACK mapping) any key, button or click skips it (S_VideoManager.SkipVideo).
 */
public class S_InputManager : MonoBehaviour
{
	#region VARIABLES
	// how far an axis must be pushed to count
	public float axisDeadZone = 0.5f;
	// a held direction repeats after repeatDelay, then every repeatInterval (real seconds: menus work with the game paused)
	public float repeatDelay = 0.4f;
	public float repeatInterval = 0.15f;
	// slider value per second of a fully pushed horizontal axis
	public float sliderSpeed = 0.5f;

	private static S_InputManager Instance;

	private S_ButtonMapping p_currentMapping;
	private UISlider p_inputOverridingSlider;

	// the element the keys put the cursor on (null while the pointer has the cursor)
	private Transform p_currentElement;

	// held direction
	private bool p_directionHeld = false;
	private S_ButtonMapping.MappingMovement p_heldMovement;
	private float p_nextRepeatTime;

	// the element pressed with "Select", waiting for the release
	private AutoSpriteControlBase p_pressedControl;
	private GameObject p_pressedObject;

	// the knob the keys are dragging
	private UIScrollKnob p_draggedKnob;

	private float p_lastRealTime;
	#endregion

	#region PROPERTIES
	/** the slider that the horizontal axis moves, null when the axis navigates */
	public UISlider InputOverridingSlider
	{
		get
		{
			if (p_inputOverridingSlider != null && !p_inputOverridingSlider.gameObject.activeInHierarchy)
			{
				return null;
			}
			return p_inputOverridingSlider;
		}
		set
		{
			if (p_inputOverridingSlider != value)
			{
				ReleaseDraggedKnob();
			}
			p_inputOverridingSlider = value;
		}
	}
	#endregion

	#region INITIALIZATION
	public static S_InputManager instance()
	{
		if (Instance == null)
		{
			Instance = FindObjectOfType<S_InputManager>();

			// no input manager in the scenes: make one, it lives through all of them
			if (Instance == null)
			{
				GameObject inputManagerObject = new GameObject("InputManager");
				Instance = inputManagerObject.AddComponent<S_InputManager>();
			}
		}
		return Instance;
	}

	void Awake()
	{
		if (Instance && Instance != this)
		{
			Destroy(this);
			return;
		}

		Instance = this;
		DontDestroyOnLoad(gameObject);
		p_lastRealTime = Time.realtimeSinceStartup;
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}
	#endregion

	#region MAPPINGS
	/// <summary>
	/// The screen's mapping becomes the one the keys walk; the cursor goes to its first element.
	/// </summary>
	public void SetAndInitMapping(S_ButtonMapping mapping)
	{
		InitMapping(mapping, true);
	}

	/// <summary>
	/// The world map's mapping: its cogs are not there yet when it is set, so the cursor goes to its
	/// first element only when goToStartElement (the map puts the cursor on a cog itself once they are spawned).
	/// </summary>
	public void SetAndInitMapping(S_ButtonMappingMap mapping, bool goToStartElement)
	{
		InitMapping(mapping, goToStartElement);
	}

	private void InitMapping(S_ButtonMapping mapping, bool goToStartElement)
	{
		ReleasePressedElement(false);

		p_currentMapping = mapping;
		p_currentElement = null;
		InputOverridingSlider = null;

		// a direction still held from the last screen waits for the repeat before it moves on this one
		p_nextRepeatTime = Time.realtimeSinceStartup + repeatDelay;

		if (mapping == null)
		{
			return;
		}

		mapping.ResetThisButtonMapping();

		if (!goToStartElement)
		{
			return;
		}

		if (!(mapping is S_ButtonMappingMap) && (mapping.uiElements == null || mapping.uiElements.Length == 0))
		{
			Debug.LogError("Button mapping " + mapping.name + " has no UI elements!");
			return;
		}

		Vector3 startPosition = mapping.GetStartElementPosition();

		if (!(mapping is S_ButtonMappingMap) && IsSliderElement(mapping, 0) && mapping.uiElements[0] != null)
		{
			InputOverridingSlider = mapping.uiElements[0].GetComponent<UISlider>();
		}

		GoToElement(startPosition, false);
	}
	#endregion

	#region UPDATE
	void Update()
	{
		float now = Time.realtimeSinceStartup;
		float deltaTime = Mathf.Min(now - p_lastRealTime, 0.1f);
		p_lastRealTime = now;

		// the pointer takes the cursor back
		if (S_CursorManager.instance().CursorMoved
		    || Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2))
		{
			p_currentElement = null;
		}

		if (p_currentMapping == null)
		{
			ReleasePressedElement(false);
			ReleaseDraggedKnob();
			p_directionHeld = false;
			return;
		}

		// a video plays (its scene's mapping): any key, button or click skips it, even while the GUI is blocked
		if (p_currentMapping.thisMapping == S_ButtonMapping.MappingType.VIDEO_PLAYBACK)
		{
			if (Input.anyKeyDown && S_VideoManager.instance() != null && S_VideoManager.instance().GetIsPlayingMovie())
			{
				S_VideoManager.instance().SkipVideo();
			}
			return;
		}

		float horizontal = Input.GetAxis("Horizontal");
		float vertical = Input.GetAxis("Vertical");

		// a slider takes the horizontal axis
		UISlider slider = InputOverridingSlider;
		if (slider != null && Mathf.Abs(horizontal) > axisDeadZone)
		{
			MoveSlider(slider, horizontal, deltaTime);
			horizontal = 0f;
		}
		else
		{
			ReleaseDraggedKnob();
		}

		UpdateDirection(horizontal, vertical, now);

		if (Input.GetButtonDown("Select"))
		{
			PressCurrentElement();
		}
		else if (Input.GetButtonUp("Select"))
		{
			ReleasePressedElement(true);
		}
	}

	/** moves once when a direction is pushed, then repeats while it is held */
	private void UpdateDirection(float horizontal, float vertical, float now)
	{
		S_ButtonMapping.MappingMovement movement;

		if (Mathf.Abs(horizontal) > axisDeadZone && Mathf.Abs(horizontal) >= Mathf.Abs(vertical))
		{
			movement = horizontal < 0f ? S_ButtonMapping.MappingMovement.LEFT : S_ButtonMapping.MappingMovement.RIGHT;
		}
		else if (Mathf.Abs(vertical) > axisDeadZone)
		{
			movement = vertical > 0f ? S_ButtonMapping.MappingMovement.UP : S_ButtonMapping.MappingMovement.DOWN;
		}
		else
		{
			p_directionHeld = false;
			return;
		}

		if (!p_directionHeld || movement != p_heldMovement)
		{
			p_directionHeld = true;
			p_heldMovement = movement;
			p_nextRepeatTime = now + repeatDelay;
			Navigate(movement);
		}
		else if (now >= p_nextRepeatTime)
		{
			p_nextRepeatTime = now + repeatInterval;
			Navigate(movement);
		}
	}
	#endregion

	#region NAVIGATION
	private void Navigate(S_ButtonMapping.MappingMovement movement)
	{
		S_ButtonMapping mapping = p_currentMapping;

		// coming back from the pointer: the first push puts the cursor back on the current element
		if (p_currentElement == null && !(mapping is S_ButtonMappingMap) && HasCurrentUiElement(mapping))
		{
			GoToElement(mapping.GetCurrentUiElementPosition(), true);
			return;
		}

		S_ButtonMapping.NeighbourExists neighbour = mapping.CheckIfNextUiElementExists(movement);
		if (neighbour == S_ButtonMapping.NeighbourExists.NO)
		{
			return;
		}

		Vector3 nextPosition = mapping.GetNextUiElementPosition(movement, neighbour);
		GoToElement(nextPosition, true);
	}

	private bool HasCurrentUiElement(S_ButtonMapping mapping)
	{
		int index = mapping.currentUiElementIndex;
		return mapping.uiElements != null && index >= 0 && index < mapping.uiElements.Length
			&& mapping.uiElements[index] != null && mapping.uiElements[index].gameObject.activeInHierarchy;
	}

	private bool IsSliderElement(S_ButtonMapping mapping, int index)
	{
		return mapping.isSlider != null && index >= 0 && index < mapping.isSlider.Length && mapping.isSlider[index];
	}

	private void GoToElement(Vector3 position, bool smooth)
	{
		p_currentElement = FindElementAt(position);
		S_CursorManager.instance().GoToPosition(position, smooth);
	}

	/** the element at a position the mapping gave: its current UI element (or that slider's knob), or whatever is there (the cogs of the map) */
	private Transform FindElementAt(Vector3 position)
	{
		S_ButtonMapping mapping = p_currentMapping;

		if (mapping != null && HasCurrentUiElement(mapping))
		{
			int index = mapping.currentUiElementIndex;
			Transform element = mapping.uiElements[index];

			if (IsAt(element, position))
			{
				return element;
			}

			if (IsSliderElement(mapping, index))
			{
				UISlider slider = element.GetComponent<UISlider>();
				if (slider != null && slider.GetKnob() != null && IsAt(slider.GetKnob().transform, position))
				{
					return element;
				}
			}
		}

		return PickElementAt(position);
	}

	private bool IsAt(Transform element, Vector3 position)
	{
		return (element.position - position).sqrMagnitude < 0.0001f;
	}

	/** the collider at a world position, through the cameras that see it (highest depth first) */
	private Transform PickElementAt(Vector3 position)
	{
		Transform firstHit = null;
		Camera[] cameras = Camera.allCameras;
		System.Array.Sort(cameras, (a, b) => b.depth.CompareTo(a.depth));

		foreach (Camera cam in cameras)
		{
			if (!cam.enabled)
			{
				continue;
			}

			Vector3 screenPosition = cam.WorldToScreenPoint(position);
			if (screenPosition.z <= 0f || !cam.pixelRect.Contains(screenPosition))
			{
				continue;
			}

			RaycastHit hit;
			if (!Physics.Raycast(cam.ScreenPointToRay(screenPosition), out hit, cam.farClipPlane, cam.cullingMask))
			{
				continue;
			}

			// the collider of the element itself holds the position
			Bounds bounds = hit.collider.bounds;
			bounds.Expand(0.5f);
			if (bounds.Contains(position))
			{
				return hit.collider.transform;
			}

			if (firstHit == null)
			{
				firstHit = hit.collider.transform;
			}
		}

		return firstHit;
	}
	#endregion

	#region SLIDER
	private void MoveSlider(UISlider slider, float axis, float deltaTime)
	{
		slider.Value = slider.Value + axis * sliderSpeed * deltaTime;

		UIScrollKnob knob = slider.GetKnob();
		if (knob == null)
		{
			return;
		}

		// the knob looks held while the keys drag it (the options play their test sound meanwhile)
		if (p_draggedKnob != knob)
		{
			ReleaseDraggedKnob();
			p_draggedKnob = knob;
		}
		knob.SetControlState(UIButton.CONTROL_STATE.ACTIVE);

		S_ButtonMapping mapping = p_currentMapping;
		int index = mapping.currentUiElementIndex;
		if (HasCurrentUiElement(mapping) && IsSliderElement(mapping, index) && mapping.uiElements[index].GetComponent<UISlider>() == slider)
		{
			S_CursorManager.instance().GoToPosition(mapping.GetCurrentUiElementPosition(), false);
		}
		else
		{
			S_CursorManager.instance().GoToPosition(knob.transform.position, false);
		}
	}

	private void ReleaseDraggedKnob()
	{
		if (p_draggedKnob != null && p_draggedKnob.controlState == UIButton.CONTROL_STATE.ACTIVE)
		{
			p_draggedKnob.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
		p_draggedKnob = null;
	}
	#endregion

	#region SELECT
	/** "Select" down: the press a click would give the element under the cursor */
	private void PressCurrentElement()
	{
		ReleasePressedElement(false);

		Transform element = p_currentElement;
		if (element == null || !element.gameObject.activeInHierarchy)
		{
			return;
		}

		// not while the UI is blocked, nor while a text field takes the keys
		UIManager uiManager = FindObjectOfType<UIManager>();
		if (uiManager != null && (uiManager.blockInput || uiManager.FocusObject != null))
		{
			return;
		}

		AutoSpriteControlBase control = FindControl(element);

		// sliders move with the horizontal axis
		if (control is UISlider || control is UIScrollKnob)
		{
			return;
		}

		if (control != null)
		{
			if (!control.controlIsEnabled || control.IsHidden())
			{
				return;
			}
			p_pressedControl = control;
			SendPointerEvent(control, POINTER_INFO.INPUT_EVENT.PRESS);
		}
		else
		{
			// not an EZ GUI control (the cogs of the map): the mouse messages of a click
			p_pressedObject = element.gameObject;
			p_pressedObject.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
		}
	}

	/** "Select" up: the tap (or the release away from it when the cursor left the element) */
	private void ReleasePressedElement(bool released)
	{
		AutoSpriteControlBase control = p_pressedControl;
		GameObject pressedObject = p_pressedObject;
		p_pressedControl = null;
		p_pressedObject = null;

		bool stillOver = p_currentElement != null && p_currentElement.gameObject.activeInHierarchy;

		if (control != null && control.gameObject.activeInHierarchy)
		{
			if (released && stillOver && FindControl(p_currentElement) == control)
			{
				SendPointerEvent(control, POINTER_INFO.INPUT_EVENT.TAP);
			}
			else
			{
				SendPointerEvent(control, POINTER_INFO.INPUT_EVENT.RELEASE_OFF);
			}
		}
		else if (pressedObject != null && pressedObject.activeInHierarchy)
		{
			pressedObject.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
			if (released && stillOver && p_currentElement.gameObject == pressedObject)
			{
				pressedObject.SendMessage("OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/** the EZ GUI control of an element: on it, under it, or above it */
	private AutoSpriteControlBase FindControl(Transform element)
	{
		AutoSpriteControlBase control = element.GetComponent<AutoSpriteControlBase>();
		if (control == null)
		{
			control = element.GetComponentInChildren<AutoSpriteControlBase>();
		}
		if (control == null)
		{
			for (Transform parent = element.parent; parent != null && control == null; parent = parent.parent)
			{
				control = parent.GetComponent<AutoSpriteControlBase>();
			}
		}
		return control;
	}

	private void SendPointerEvent(AutoSpriteControlBase control, POINTER_INFO.INPUT_EVENT inputEvent)
	{
		POINTER_INFO pointer = new POINTER_INFO();
		pointer.evt = inputEvent;
		pointer.targetObj = control;
		pointer.isTap = inputEvent == POINTER_INFO.INPUT_EVENT.TAP;

		Camera cam = GetCameraDrawing(control.gameObject);
		if (cam != null)
		{
			Vector3 screenPosition = cam.WorldToScreenPoint(control.transform.position);
			screenPosition.z = 0f;
			pointer.camera = cam;
			pointer.devicePos = screenPosition;
			pointer.origPos = screenPosition;
			pointer.ray = cam.ScreenPointToRay(screenPosition);
		}

		control.OnInput(ref pointer);
	}

	/** the camera of highest depth whose culling mask holds the object's layer */
	private Camera GetCameraDrawing(GameObject target)
	{
		Camera drawing = null;
		foreach (Camera cam in Camera.allCameras)
		{
			if ((cam.cullingMask & (1 << target.layer)) != 0 && (drawing == null || cam.depth > drawing.depth))
			{
				drawing = cam;
			}
		}
		return drawing;
	}
	#endregion
}
