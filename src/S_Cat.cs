using UnityEngine;
using System.Collections;

/// <summary>
/// The cat watching the level from beside the camera: it comes in when a level starts and reacts to what happens -
/// a dead mouse, a collected anima stone, the win and the loss.
/// </summary>
public class S_Cat : S_Mono
{
	public enum CatState
	{
		SHOW,
		WIN,
		LOOSE,
		MOUSE_DEATH,
		ANIMA_COLLECTED
	}

	#region Public variables
	public Animation catAnimation;
	public Transform catTransform;
	// Gets the colours of the current world (S_WorldAssets)
	public Renderer catRenderer;
	#endregion

	#region Animation names
	private const string SHOW_ANIMATION = "show";
	private const string HIDE_ANIMATION = "hide";
	private const string IDLE_ANIMATION = "idle";
	private const string WIN_ANIMATION = "win";
	private const string LOOSE_ANIMATION = "loose";
	private const string MOUSE_DEATH_ANIMATION = "mouseDeath";
	private const string ANIMA_COLLECTED_ANIMATION = "animaCollected";
	#endregion

	#region Private variables
	private static S_Cat Instance;

	private bool p_shown;
	// After WIN or LOOSE the small reactions wait for the next SHOW
	private bool p_levelEnded;
	// Every new state or show stops what the one before still had to do
	private int p_actionIndex;
	private float p_animationSpeed = 1f;

	private Renderer[] p_renderers;
	private bool p_cameraOffsetKnown;
	private Vector3 p_cameraLocalPosition;
	private Quaternion p_cameraLocalRotation;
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
			Destroy(gameObject);
		}

		if (catTransform == null)
		{
			catTransform = transform;
		}
		if (catAnimation == null)
		{
			catAnimation = GetComponentInChildren<Animation>();
		}
		if (catAnimation != null && catAnimation[IDLE_ANIMATION] != null)
		{
			catAnimation[IDLE_ANIMATION].wrapMode = WrapMode.Loop;
		}
		p_renderers = catTransform.GetComponentsInChildren<Renderer>();

		// Hidden until the level shows it
		SetVisible(false);
	}

	private void Start()
	{
		S_Brick_Manager brickManager = S_Brick_Manager.instance();
		if (brickManager != null && catRenderer != null)
		{
			brickManager.SetCatMaterialProperties(catRenderer.material);
		}
	}

	public static S_Cat instance()
	{
		return Instance;
	}
	#endregion

	#region States
	/// <summary>
	/// instant: no coming in - the cat is already there when a level restarts.
	/// </summary>
	public void SetState(CatState state, bool instant = false)
	{
		switch (state)
		{
			case CatState.SHOW:
				if (instant)
				{
					p_actionIndex++;
					ParentToCamera(true);
					SetVisible(true);
					p_levelEnded = false;
					PlayAnimation(IDLE_ANIMATION);
				}
				else
				{
					StartCoroutine(Show(true));
				}
				break;

			case CatState.WIN:
			case CatState.LOOSE:
				p_levelEnded = true;
				React(state, instant);
				break;

			case CatState.MOUSE_DEATH:
			case CatState.ANIMA_COLLECTED:
				if (!p_levelEnded && p_shown)
				{
					React(state, instant);
				}
				break;
		}
	}

	private void React(CatState state, bool instant)
	{
		p_actionIndex++;
		if (!p_shown || instant)
		{
			PlayAnimation(IDLE_ANIMATION);
			return;
		}
		StartCoroutine(PlayReaction(GetAnimationName(state), p_actionIndex));
	}

	private IEnumerator PlayReaction(string animationName, int actionIndex)
	{
		PlayAnimation(animationName);
		while (actionIndex == p_actionIndex && catAnimation != null && catAnimation.IsPlaying(animationName))
		{
			yield return StartCoroutine(WaitForFrame());
		}
		if (actionIndex == p_actionIndex)
		{
			PlayAnimation(IDLE_ANIMATION);
		}
	}

	/// <summary>
	/// true: the cat comes in beside the camera; false: it goes away (while the camera moves to the next level).
	/// </summary>
	public IEnumerator Show(bool show)
	{
		p_actionIndex++;
		int actionIndex = p_actionIndex;

		if (show)
		{
			ParentToCamera(true);
			SetVisible(true);
			p_levelEnded = false;
			PlayAnimation(SHOW_ANIMATION);
			while (actionIndex == p_actionIndex && catAnimation != null && catAnimation.IsPlaying(SHOW_ANIMATION))
			{
				yield return StartCoroutine(WaitForFrame());
			}
			if (actionIndex == p_actionIndex)
			{
				PlayAnimation(IDLE_ANIMATION);
			}
		}
		else
		{
			if (p_shown)
			{
				PlayAnimation(HIDE_ANIMATION);
				while (actionIndex == p_actionIndex && catAnimation != null && catAnimation.IsPlaying(HIDE_ANIMATION))
				{
					yield return StartCoroutine(WaitForFrame());
				}
			}
			if (actionIndex == p_actionIndex)
			{
				SetVisible(false);
			}
		}
	}

	private string GetAnimationName(CatState state)
	{
		switch (state)
		{
			case CatState.WIN:
				return WIN_ANIMATION;
			case CatState.LOOSE:
				return LOOSE_ANIMATION;
			case CatState.MOUSE_DEATH:
				return MOUSE_DEATH_ANIMATION;
			case CatState.ANIMA_COLLECTED:
				return ANIMA_COLLECTED_ANIMATION;
			default:
				return SHOW_ANIMATION;
		}
	}
	#endregion

	#region Animations
	private void PlayAnimation(string animationName)
	{
		if (catAnimation == null || catAnimation[animationName] == null)
		{
			return;
		}
		catAnimation.Play(animationName);
		catAnimation[animationName].speed = p_animationSpeed;
	}

	/// <summary>
	/// The cat moves at the real speed whatever the game speed, and stands still in the active pause.
	/// </summary>
	public void ChangeAnimationSpeed(bool isActivePause)
	{
		if (isActivePause)
		{
			p_animationSpeed = 0f;
		}
		else if (Time.timeScale > 0f)
		{
			p_animationSpeed = 1f / Time.timeScale;
		}
		else
		{
			p_animationSpeed = 1f;
		}

		if (catAnimation != null)
		{
			foreach (AnimationState curState in catAnimation)
			{
				curState.speed = p_animationSpeed;
			}
		}
	}

	private void SetVisible(bool visible)
	{
		p_shown = visible;
		foreach (Renderer curRenderer in p_renderers)
		{
			if (curRenderer != null)
			{
				curRenderer.enabled = visible;
			}
		}
	}
	#endregion

	#region Camera
	/// <summary>
	/// true: the cat goes with the camera, at its place beside it; false: it stays where it is in the level.
	/// </summary>
	public void ParentToCamera(bool parentToCamera)
	{
		if (!parentToCamera)
		{
			catTransform.parent = null;
			return;
		}

		Transform cameraTransform = GetCameraTransform();
		if (cameraTransform == null)
		{
			return;
		}

		if (!p_cameraOffsetKnown)
		{
			p_cameraLocalPosition = cameraTransform.InverseTransformPoint(catTransform.position);
			p_cameraLocalRotation = Quaternion.Inverse(cameraTransform.rotation) * catTransform.rotation;
			p_cameraOffsetKnown = true;
		}

		catTransform.parent = cameraTransform;
		catTransform.localPosition = p_cameraLocalPosition;
		catTransform.localRotation = p_cameraLocalRotation;
	}

	private Transform GetCameraTransform()
	{
		S_Brick_Manager brickManager = S_Brick_Manager.instance();
		if (brickManager != null && brickManager.GetBrickCameraTransform() != null)
		{
			return brickManager.GetBrickCameraTransform();
		}
		if (Camera.main != null)
		{
			return Camera.main.transform;
		}
		return null;
	}
	#endregion
}
