using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

// The map page of one lab: a cog for every level available from the save, or, while the lab is locked,
// the "to do" sticker with its checkboxes (previous lab completed, enough anima collected).
public class S_WorldMap : S_Mono
{
	#region Public Fields
	public int animaNeededToUnlock; // anima collected in all labs needed to unlock this lab

	public Transform[] cogPositions; // where the cog of each level stands, one per level (20)

	public GameObject toDoSticker;
	public Transform previousWorldCompletedCheckmark;
	public Transform animaCollectedCheckmark;
	public TextMesh animaNeededLabel; // optional, shows animaNeededToUnlock on the sticker

	// cogs of the available levels, the newest level first and level 1 last
	[HideInInspector]
	public List<S_Cog> spawnedCogs = new List<S_Cog>();
	#endregion

	#region Private Serialized Fields
	[SerializeField]
	private float p_showCogsInterval = 0.03f; // delay between cogs when they come in
	[SerializeField]
	private float p_checkmarkTime = 0.3f;
	#endregion

	#region Private Fields
	private Vector3 p_previousWorldCheckmarkScale = Vector3.one;
	private Vector3 p_animaCollectedCheckmarkScale = Vector3.one;
	#endregion

	#region INITIALIZATION
	void Awake()
	{
		if(this.previousWorldCompletedCheckmark != null)
		{
			this.p_previousWorldCheckmarkScale = this.previousWorldCompletedCheckmark.localScale;
		}

		if(this.animaCollectedCheckmark != null)
		{
			this.p_animaCollectedCheckmarkScale = this.animaCollectedCheckmark.localScale;
		}

		if(this.animaNeededLabel != null)
		{
			this.animaNeededLabel.text = this.animaNeededToUnlock.ToString();
		}

		// every lab is locked until the map manager spawns its cogs
		this.SetToDoSticker(true);
	}
	#endregion

	#region COGS
	// spawns a cog for every level of this lab that can be played, returns true if all levels of the lab are finished
	public bool SpawnAvailableLevels()
	{
		this.DestroySpawnedCogs();

		S_SaveManager saveManager = S_SaveManager.instance;
		int worldNumber = this.GetWorldNumber();
		int levelCount = this.cogPositions.Length;
		List<int> finishedLevels = saveManager.GetUnlockedLevelsInWorld(worldNumber, S_Brick_Manager.GameMode.Puzzle);

		// levels are unlocked one after another: every level up to the one after the last finished level is available
		int lastAvailableLevel = 0;
		int finishedLevelsCount = 0;

		for(int level = 0; level < levelCount; level++)
		{
			if(finishedLevels.Contains(level))
			{
				lastAvailableLevel = Mathf.Min(level + 1, levelCount - 1);
				finishedLevelsCount++;
			}
		}

		// the newest level first, so that the cog of a level is at spawnedCogs.Count - 1 - level
		for(int level = lastAvailableLevel; level >= 0; level--)
		{
			S_Cog.CogType cogType = this.GetCogType(saveManager.GetLevelInfo(worldNumber, level));
			this.spawnedCogs.Add(this.SpawnCog(worldNumber, level, cogType));
		}

		return levelCount > 0 && finishedLevelsCount == levelCount;
	}

	// the gold cog is a golden cog of the stats (all anima and 3 mice), silver is 3 mice, brown any other result
	private S_Cog.CogType GetCogType(LevelInfo levelInfo)
	{
		if(levelInfo == null)
		{
			return S_Cog.CogType.NEW;
		}

		if(levelInfo.miceSurvived == 3 && levelInfo.animaCollected == levelInfo.maximumAmountOfAnima)
		{
			return S_Cog.CogType.GOLD;
		}

		if(levelInfo.miceSurvived == 3)
		{
			return S_Cog.CogType.SILVER;
		}

		return S_Cog.CogType.BROWN;
	}

	private S_Cog SpawnCog(int worldNumber, int level, S_Cog.CogType cogType)
	{
		GameObject cogObject = Instantiate(S_MapManager.instance().GetCogPrefab(cogType)) as GameObject;
		Transform cogTransform = cogObject.transform;
		cogTransform.parent = this.cogPositions[level];
		cogTransform.localPosition = Vector3.zero;

		S_Cog cogScript = cogObject.GetComponent<S_Cog>();
		if(cogScript == null)
		{
			cogScript = cogObject.AddComponent<S_Cog>();
		}

		cogScript.Init(this, worldNumber, level, cogType);

		return cogScript;
	}

	private void DestroySpawnedCogs()
	{
		foreach(S_Cog cog in this.spawnedCogs)
		{
			if(cog != null)
			{
				Destroy(cog.gameObject);
			}
		}

		this.spawnedCogs.Clear();
	}

	// index 0 is the cog of the newest level
	public S_Cog GetSpawnedCog(int index)
	{
		return this.spawnedCogs[index];
	}

	// shows the cogs one after another from level 1, or hides them; shown cogs can be walked with keys/pad
	public void ShowCogs(bool show)
	{
		for(int i = this.spawnedCogs.Count - 1, j = 0; i >= 0; i--, j++)
		{
			this.spawnedCogs[i].ShowCog(show, j * this.p_showCogsInterval);
		}

		if(show && this.spawnedCogs.Count > 0)
		{
			S_MapManager.instance().mapUIMapping.PopulateWithCogsFromWorldMap(this);
		}
	}

	public void EnableAllCogColliders(bool enable)
	{
		foreach(S_Cog cog in this.spawnedCogs)
		{
			cog.EnableCollider(enable);
		}
	}

	// use StartCoroutine to call this method
	// starts (or stops) spinning the cogs one after another from level 1, waiting delayBetweenCogs between two cogs
	public IEnumerator RotateAllCogs(bool rotate, float delayBetweenCogs)
	{
		for(int i = this.spawnedCogs.Count - 1; i >= 0; i--)
		{
			this.spawnedCogs[i].Rotate(rotate);

			if(delayBetweenCogs > 0f)
			{
				yield return StartCoroutine(WaitForTime(delayBetweenCogs));
			}
		}
	}
	#endregion

	#region STICKER
	public void SetToDoSticker(bool show)
	{
		if(this.toDoSticker != null)
		{
			this.toDoSticker.SetActive(show);
		}
	}

	public void SetPreviousWorldCompletedCheckbox(bool isChecked)
	{
		this.SetCheckmark(this.previousWorldCompletedCheckmark, this.p_previousWorldCheckmarkScale, isChecked);
	}

	public void SetAnimaCollectedCheckbox(bool isChecked)
	{
		this.SetCheckmark(this.animaCollectedCheckmark, this.p_animaCollectedCheckmarkScale, isChecked);
	}

	private void SetCheckmark(Transform checkmark, Vector3 scale, bool isChecked)
	{
		if(checkmark != null)
		{
			HOTween.Kill(checkmark);
			checkmark.localScale = scale;
			checkmark.gameObject.SetActive(isChecked);
		}
	}

	// use StartCoroutine to call this method
	// checks both boxes of the sticker, one after the other
	public IEnumerator AnimateCheckboxes()
	{
		yield return StartCoroutine(this.AnimateCheckmark(this.previousWorldCompletedCheckmark, this.p_previousWorldCheckmarkScale));
		yield return StartCoroutine(WaitForTime(0.25f));
		yield return StartCoroutine(this.AnimateCheckmark(this.animaCollectedCheckmark, this.p_animaCollectedCheckmarkScale));
		yield return StartCoroutine(WaitForTime(0.5f));
	}

	private IEnumerator AnimateCheckmark(Transform checkmark, Vector3 scale)
	{
		if(checkmark != null)
		{
			HOTween.Kill(checkmark);
			checkmark.localScale = Vector3.zero;
			checkmark.gameObject.SetActive(true);
			AudioController.Play("ToggleOn");

			yield return StartCoroutine(HOTween.To(checkmark, this.p_checkmarkTime, new TweenParms().Prop("localScale", scale).Ease(EaseType.EaseOutBack)).WaitForCompletion());
		}
	}
	#endregion

	#region GETTERS
	// the lab number is the index of this map in the map manager
	public int GetWorldNumber()
	{
		return System.Array.IndexOf(S_MapManager.instance().worldMaps, this);
	}
	#endregion
}
