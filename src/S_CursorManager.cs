using UnityEngine;

/*
 * Keeps the cursor of the game: which one it is (normal, over something active, loading, destroy mode,
 * editor tools...), whether it is shown, and where it is.
 * If the scene gives it an object for a cursor type (cursorObjects, in the order of CursorType) that
 * object is the cursor: it is shown instead of the system cursor and follows the pointer through the
 * cursorCamera. Without one the system cursor is used (Screen.showCursor).
 * Keyboard/pad navigation puts the cursor over a UI element with GoToPosition.
 */
public class S_CursorManager : MonoBehaviour
{
	#region ENUMS
	public enum CursorType
	{
		NORMAL,
		ACTIVE,
		LOADING,
		DESTROY_GAME_IDLE,
		DESTROY_GAME_READY,
		KILL_MICE,
		EDITOR_ACID,
		EDITOR_ANIMA,
		EDITOR_MOVE,
		EDITOR_RAT,
		EDITOR_STATIC,
		EDITOR_WATER,
	}
	#endregion

	#region VARIABLES
	// one object per CursorType (index = the enum value); null entries use the system cursor
	public GameObject[] cursorObjects;
	// the camera that draws the cursor objects and the UI they point at
	public Camera cursorCamera;
	// distance of the cursor objects from the cursor camera
	public float cursorDepth = 1f;
	// how long a smooth GoToPosition takes (real seconds: menus work with the game paused)
	public float goToPositionDuration = 0.2f;

	private static S_CursorManager Instance;
	private bool p_createdOnDemand = false;

	private CursorType p_currentCursor = CursorType.NORMAL;
	private bool p_cursorVisible = true;
	private Vector3 p_cursorPosition;

	// pointer of this frame and of the frame before
	private Vector3 p_pointerPosition;
	private Vector3 p_previousPointerPosition;
	private int p_pointerFrame = -1;

	// smooth GoToPosition
	private bool p_goingToPosition = false;
	private Vector3 p_goToStartPosition;
	private Vector3 p_goToTargetPosition;
	private float p_goToStartTime;
	#endregion

	#region PROPERTIES
	/** true on the frames the pointer moved */
	public bool CursorMoved
	{
		get
		{
			UpdatePointer();
			return p_pointerPosition != p_previousPointerPosition;
		}
	}
	#endregion

	#region INITIALIZATION
	public static S_CursorManager instance()
	{
		if (Instance == null)
		{
			Instance = FindObjectOfType<S_CursorManager>();

			// no cursor manager in the scenes: make a plain one that uses the system cursor
			if (Instance == null)
			{
				GameObject cursorManagerObject = new GameObject("CursorManager");
				Instance = cursorManagerObject.AddComponent<S_CursorManager>();
				Instance.p_createdOnDemand = true;
			}
		}
		return Instance;
	}

	void Awake()
	{
		if (Instance && Instance != this)
		{
			if (!Instance.p_createdOnDemand)
			{
				HideCursorObjects();
				Destroy(this);
				return;
			}

			// a cursor manager of a scene takes over from the one made on demand
			S_CursorManager previous = Instance;
			p_currentCursor = previous.p_currentCursor;
			p_cursorVisible = previous.p_cursorVisible;
			p_cursorPosition = previous.p_cursorPosition;
			Destroy(previous.gameObject);
		}
		else
		{
			UpdatePointer();
			if (cursorCamera)
			{
				p_cursorPosition = cursorCamera.ScreenToWorldPoint(new Vector3(p_pointerPosition.x, p_pointerPosition.y, cursorDepth));
			}
		}

		Instance = this;
		DontDestroyOnLoad(gameObject);

		UpdatePointer();
		ApplyCursor();
	}
	#endregion

	#region UPDATE
	void Update()
	{
		if (CursorMoved)
		{
			// the pointer takes the cursor back from the keyboard/pad
			p_goingToPosition = false;
			if (cursorCamera)
			{
				p_cursorPosition = cursorCamera.ScreenToWorldPoint(new Vector3(p_pointerPosition.x, p_pointerPosition.y, cursorDepth));
			}
		}
		else if (p_goingToPosition)
		{
			float t = goToPositionDuration > 0f ? (Time.realtimeSinceStartup - p_goToStartTime) / goToPositionDuration : 1f;
			if (t >= 1f)
			{
				t = 1f;
				p_goingToPosition = false;
			}
			p_cursorPosition = Vector3.Lerp(p_goToStartPosition, p_goToTargetPosition, Mathf.SmoothStep(0f, 1f, t));
		}

		PlaceCursorObject();
	}

	/** reads the pointer once a frame, whoever asks first (Update or CursorMoved) */
	private void UpdatePointer()
	{
		int frame = Time.frameCount;
		if (p_pointerFrame == frame)
		{
			return;
		}

		Vector3 pointer = Input.mousePosition;
		// after frames without a look at the pointer there is no last frame to compare with
		p_previousPointerPosition = p_pointerFrame == frame - 1 ? p_pointerPosition : pointer;
		p_pointerPosition = pointer;
		p_pointerFrame = frame;
	}
	#endregion

	#region CURSOR
	public void ChangeCursor(CursorType cursorType)
	{
		if (p_currentCursor == cursorType)
		{
			return;
		}

		p_currentCursor = cursorType;
		ApplyCursor();
	}

	public void ShowCursor()
	{
		p_cursorVisible = true;
		ApplyCursor();
	}

	public void HideCursor()
	{
		p_cursorVisible = false;
		ApplyCursor();
	}

	/** puts the cursor over a position of the UI (keyboard/pad navigation), at once or moving there */
	public void GoToPosition(Vector3 position, bool smooth)
	{
		if (smooth && goToPositionDuration > 0f)
		{
			p_goToStartPosition = p_cursorPosition;
			p_goToTargetPosition = position;
			p_goToStartTime = Time.realtimeSinceStartup;
			p_goingToPosition = true;
		}
		else
		{
			p_goingToPosition = false;
			p_cursorPosition = position;
		}

		PlaceCursorObject();
	}

	private GameObject GetCursorObject(CursorType cursorType)
	{
		int index = (int)cursorType;
		if (cursorObjects == null || index >= cursorObjects.Length)
		{
			return null;
		}
		return cursorObjects[index];
	}

	/** shows the object of the current cursor (or the system cursor when it has none) and hides the others */
	private void ApplyCursor()
	{
		GameObject currentObject = GetCursorObject(p_currentCursor);

		if (cursorObjects != null)
		{
			foreach (GameObject cursorObject in cursorObjects)
			{
				if (cursorObject && cursorObject != currentObject && cursorObject.activeSelf)
				{
					cursorObject.SetActive(false);
				}
			}
		}

		if (currentObject)
		{
			currentObject.SetActive(p_cursorVisible);
		}

		Screen.showCursor = p_cursorVisible && currentObject == null;

		PlaceCursorObject();
	}

	private void PlaceCursorObject()
	{
		GameObject currentObject = GetCursorObject(p_currentCursor);
		if (currentObject && currentObject.activeSelf)
		{
			currentObject.transform.position = p_cursorPosition;
		}
	}

	private void HideCursorObjects()
	{
		if (cursorObjects == null)
		{
			return;
		}
		foreach (GameObject cursorObject in cursorObjects)
		{
			if (cursorObject)
			{
				cursorObject.SetActive(false);
			}
		}
	}
	#endregion
}
