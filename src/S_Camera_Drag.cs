using UnityEngine;
using System.Collections;
using Holoville.HOTween;

/// <summary>
/// Moves the camera along levels wider than the screen, between the camera start and end positions of
/// S_Brick_Manager: dragged with the middle mouse button, put at a place by the mini map, or moved smoothly by code.
/// Keeps the mini map highlight in step. Enabled by S_Brick_Manager only for the wide levels.
/// </summary>
public class S_Camera_Drag : MonoBehaviour
{
	#region Public variables
	public float smoothMoveTime = 1f;
	public int dragMouseButton = 2;
	#endregion

	#region Private variables
	private static S_Camera_Drag Instance;

	private S_Brick_Manager p_brickManager;
	private Transform p_cameraTransform;

	private bool p_updating;
	private bool p_dragging;
	private Vector3 p_lastMousePosition;

	private bool p_movingSmooth;
	private int p_smoothMoveIndex;
	private Tweener p_smoothMoveTween;
	#endregion

	#region Init
	private void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
		else
		{
			Destroy(this);
		}
	}

	public static S_Camera_Drag instance()
	{
		return Instance;
	}

	/// <summary>
	/// A wide level was loaded: the camera moves over it from now on.
	/// </summary>
	public void Init(S_Brick_Manager brickManager)
	{
		p_brickManager = brickManager;
		p_cameraTransform = brickManager.GetBrickCameraTransform();
		StartUpdate();
	}

	private bool FindReferences()
	{
		if (p_brickManager == null)
		{
			p_brickManager = S_Brick_Manager.instance();
			if (p_brickManager == null)
			{
				return false;
			}
		}
		if (p_cameraTransform == null)
		{
			p_cameraTransform = p_brickManager.GetBrickCameraTransform();
		}
		return p_cameraTransform != null;
	}
	#endregion

	#region Update
	public void StartUpdate()
	{
		p_updating = true;
		p_dragging = false;
	}

	public void StopUpdate()
	{
		p_updating = false;
		p_dragging = false;
	}

	private void Update()
	{
		if (!p_updating || p_movingSmooth || !FindReferences())
		{
			return;
		}

		if (Input.GetMouseButtonDown(dragMouseButton))
		{
			p_dragging = true;
			p_lastMousePosition = Input.mousePosition;
		}
		else if (p_dragging)
		{
			if (Input.GetMouseButton(dragMouseButton))
			{
				Vector3 mousePosition = Input.mousePosition;
				if (mousePosition.x != p_lastMousePosition.x)
				{
					// The level goes with the pointer: the camera moves the other way
					MoveCameraBy(GetWorldX(p_lastMousePosition) - GetWorldX(mousePosition));
				}
				p_lastMousePosition = mousePosition;
			}
			else
			{
				p_dragging = false;
			}
		}
	}

	private float GetWorldX(Vector3 screenPosition)
	{
		screenPosition.z = S_GlobalVariables.instance().activeZ;
		return p_brickManager.GetBrickCamera().ScreenToWorldPoint(screenPosition).x;
	}

	private void MoveCameraBy(float xTranslation)
	{
		xTranslation = p_brickManager.CheckDragTranslation(xTranslation);
		if (xTranslation == 0f)
		{
			return;
		}

		Vector3 cameraPosition = p_cameraTransform.position;
		cameraPosition.x += xTranslation;
		p_cameraTransform.position = cameraPosition;
		UpdateMiniMapHighlight();
	}
	#endregion

	#region Moving
	/// <summary>
	/// Puts the camera at once at a place of the level: 0 at its start, 1 at its end.
	/// </summary>
	public void MoveCameraTo(float levelPercent)
	{
		if (!FindReferences())
		{
			return;
		}
		StopSmoothMove();

		Vector3 cameraPosition = p_cameraTransform.position;
		cameraPosition.x = GetCameraXPosition(levelPercent);
		p_cameraTransform.position = cameraPosition;
	}

	/// <summary>
	/// Moves the camera smoothly to a place of the level (0 at its start, 1 at its end); ends when it is there.
	/// </summary>
	public IEnumerator MoveCameraSmoothTo(float levelPercent, EaseType easeType, bool updateMiniMap = true)
	{
		if (!FindReferences())
		{
			yield break;
		}
		StopSmoothMove();
		p_dragging = false;

		Vector3 targetPosition = p_cameraTransform.position;
		targetPosition.x = GetCameraXPosition(levelPercent);

		if (Mathf.Abs(targetPosition.x - p_cameraTransform.position.x) < 0.01f)
		{
			p_cameraTransform.position = targetPosition;
			if (updateMiniMap)
			{
				UpdateMiniMapHighlight();
			}
			yield break;
		}

		p_smoothMoveIndex++;
		int smoothMoveIndex = p_smoothMoveIndex;
		p_movingSmooth = true;

		TweenParms tweenParms = new TweenParms().Prop("position", targetPosition).Ease(easeType).OnComplete(SmoothMoveEnded);
		if (updateMiniMap)
		{
			tweenParms.OnUpdate(UpdateMiniMapHighlight);
		}
		p_smoothMoveTween = HOTween.To(p_cameraTransform, smoothMoveTime, tweenParms);

		while (smoothMoveIndex == p_smoothMoveIndex && IsMovingSmooth())
		{
			yield return null;
		}

		if (updateMiniMap && smoothMoveIndex == p_smoothMoveIndex)
		{
			UpdateMiniMapHighlight();
		}
	}

	public bool IsMovingSmooth()
	{
		if (p_movingSmooth && (p_cameraTransform == null || !HOTween.IsTweening(p_cameraTransform)))
		{
			// The tween was killed from outside
			SmoothMoveEnded();
		}
		return p_movingSmooth;
	}

	private void SmoothMoveEnded()
	{
		p_movingSmooth = false;
		p_smoothMoveTween = null;
	}

	private void StopSmoothMove()
	{
		if (p_smoothMoveTween != null)
		{
			p_smoothMoveTween.Kill();
			p_smoothMoveTween = null;
		}
		p_movingSmooth = false;
	}

	/// <summary>
	/// True when the camera is at least the distance away from where the level starts.
	/// </summary>
	public bool HasCameraMoved(float distance)
	{
		if (!FindReferences())
		{
			return false;
		}
		return Mathf.Abs(p_cameraTransform.position.x - p_brickManager.GetCameraStartXPosition()) >= distance;
	}

	private float GetCameraXPosition(float levelPercent)
	{
		return Mathf.Lerp(p_brickManager.GetCameraStartXPosition(), p_brickManager.GetCameraEndXPosition(), Mathf.Clamp01(levelPercent));
	}

	private float GetLevelPercent()
	{
		float startX = p_brickManager.GetCameraStartXPosition();
		float endX = p_brickManager.GetCameraEndXPosition();
		if (Mathf.Approximately(startX, endX))
		{
			return 0.5f;
		}
		return Mathf.Clamp01((p_cameraTransform.position.x - startX) / (endX - startX));
	}

	private void UpdateMiniMapHighlight()
	{
		S_MiniMap miniMap = S_MiniMap.instance();
		if (miniMap != null && p_cameraTransform != null)
		{
			miniMap.SetHighlightPositionFromCameraDrag(GetLevelPercent());
		}
	}
	#endregion
}
