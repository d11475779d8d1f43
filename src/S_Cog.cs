using UnityEngine;
using System.Collections;
using Holoville.HOTween;

// A cog on a lab's map page: one per level available from the save, spawned by S_WorldMap from the prefab of its type.
// Clicking it loads its level.
public class S_Cog : S_Mono
{
	public enum CogType
	{
		BROWN,	// level finished
		GOLD,	// level finished with 3 mice and all anima
		NEW,	// level available, not finished yet
		SILVER	// level finished with 3 mice
	}

	#region Public Fields
	public CogType cogType;

	public TextMesh levelLabel; // optional, shows the number of the level
	#endregion

	#region Private Serialized Fields
	[SerializeField]
	private Transform p_thisTransform;
	[SerializeField]
	private Transform p_rotatingTransform; // the part of the cog that spins, the cog itself if not set

	[SerializeField]
	private float p_rotationSpeed = 180f; // degrees per second around the local z axis
	[SerializeField]
	private float p_showTime = 0.3f;
	[SerializeField]
	private float p_newCogDelay = 1f; // time the new cog waits for the map to fade in
	[SerializeField]
	private float p_newCogTime = 1f;
	#endregion

	#region Private Fields
	private S_WorldMap p_worldMap;
	private int p_worldNumber;
	private int p_levelNumber;

	private Vector3 p_startScale = Vector3.one;
	private bool p_shown = true;
	private bool p_colliderEnabled = true;
	private bool p_rotating;
	#endregion

	#region INITIALIZATION
	void Awake()
	{
		if(this.p_thisTransform == null)
		{
			this.p_thisTransform = this.transform;
		}

		if(this.p_rotatingTransform == null)
		{
			this.p_rotatingTransform = this.p_thisTransform;
		}
	}

	// called by the world map right after spawning and placing the cog, the cog stays hidden until ShowCog(true)
	public void Init(S_WorldMap worldMap, int worldNumber, int levelNumber, CogType type)
	{
		this.p_worldMap = worldMap;
		this.p_worldNumber = worldNumber;
		this.p_levelNumber = levelNumber;
		this.cogType = type;

		if(this.levelLabel != null)
		{
			this.levelLabel.text = (levelNumber + 1).ToString();
		}

		this.p_startScale = this.p_thisTransform.localScale;
		this.p_shown = false;
		this.p_thisTransform.localScale = Vector3.zero;
		this.UpdateVisibility();
	}
	#endregion

	#region UPDATE
	void Update()
	{
		if(this.p_rotating && !this.p_pause)
		{
			this.p_rotatingTransform.Rotate(0f, 0f, this.p_rotationSpeed * Time.deltaTime);
		}
	}
	#endregion

	#region MOUSE
	void OnMouseEnter()
	{
		S_CursorManager.instance().ChangeCursor(S_CursorManager.CursorType.ACTIVE);
	}

	void OnMouseExit()
	{
		S_CursorManager.instance().ChangeCursor(S_CursorManager.CursorType.NORMAL);
	}

	void OnMouseUpAsButton()
	{
		if(this.p_shown && this.p_colliderEnabled)
		{
			this.LoadLevel();
		}
	}

	// leaves the map and loads the level of this cog
	public void LoadLevel()
	{
		S_MapManager mapManager = S_MapManager.instance();

		// nothing on the map can be clicked anymore
		if(this.p_worldMap != null)
		{
			this.p_worldMap.EnableAllCogColliders(false);
		}

		foreach(S_MapFeature mapFeature in mapManager.mapFeatureScripts)
		{
			mapFeature.DisableCollider();
		}

		AudioController.Play("ToggleOn");
		S_CursorManager.instance().ChangeCursor(S_CursorManager.CursorType.NORMAL);

		mapManager.GoToLevel();
		S_LevelLoader.instance().LoadPremadeLevel(this.p_worldNumber, this.p_levelNumber, S_LevelLoader.LoadType.PLAY);
	}
	#endregion

	#region ANIMATIONS
	public void ShowCog(bool show, float delay = 0f)
	{
		if(this.p_shown == show)
		{
			return;
		}

		this.p_shown = show;
		HOTween.Kill(this.p_thisTransform);

		if(show)
		{
			HOTween.To(this.p_thisTransform, this.p_showTime, new TweenParms().Prop("localScale", this.p_startScale).Delay(delay).Ease(EaseType.EaseOutBack));
		}
		else
		{
			HOTween.To(this.p_thisTransform, this.p_showTime, new TweenParms().Prop("localScale", Vector3.zero).Delay(delay).Ease(EaseType.EaseInSine));
		}

		this.UpdateVisibility();
	}

	public void Rotate(bool rotate)
	{
		this.p_rotating = rotate;
	}

	// use StartCoroutine to call this method
	// the cog of the first level of a lab that has just been unlocked (a movie has been played) comes in spinning
	public IEnumerator AnimateCogNewInNewWorld()
	{
		HOTween.Kill(this.p_thisTransform);
		this.p_shown = false;
		this.p_thisTransform.localScale = Vector3.zero;
		this.UpdateVisibility();

		yield return StartCoroutine(WaitForTime(this.p_newCogDelay));

		this.p_shown = true;
		this.UpdateVisibility();
		this.Rotate(true);

		yield return StartCoroutine(HOTween.To(this.p_thisTransform, this.p_newCogTime, new TweenParms().Prop("localScale", this.p_startScale).Ease(EaseType.EaseOutBack)).WaitForCompletion());

		this.Rotate(false);
	}
	#endregion

	#region COLLIDER
	public void EnableCollider(bool enable)
	{
		this.p_colliderEnabled = enable;
		this.UpdateVisibility();
	}

	// a hidden cog can't be clicked and doesn't show its label
	private void UpdateVisibility()
	{
		if(this.collider != null)
		{
			this.collider.enabled = this.p_shown && this.p_colliderEnabled;
		}

		if(this.levelLabel != null && this.levelLabel.renderer != null)
		{
			this.levelLabel.renderer.enabled = this.p_shown;
		}
	}
	#endregion

	#region GETTERS
	public Transform GetTransform()
	{
		return this.p_thisTransform;
	}

	public int GetLevelNumber()
	{
		return this.p_levelNumber;
	}

	public int GetWorldNumber()
	{
		return this.p_worldNumber;
	}
	#endregion
}
