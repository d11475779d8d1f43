using UnityEngine;

// A feature drawn on the map (a brick, an element of the labs...). It unlocks once its level has been finished;
// clicking it shows its blueprint with its wiki text, or the "locked" blueprint while it is locked.
public class S_MapFeature : S_Mono
{
	#region Public Fields
	public int unlockAfterLevel; // lab number * 20 + level number of the level that unlocks this feature

	public string titleKey;
	public string descKey;
	public GameObject featurePrefab; // shown on the blueprint

	public GameObject unlockedObject;	// the feature as seen once unlocked
	public GameObject lockedObject;		// covers the feature while it is locked
	public GameObject pigObject;		// shown on the feature before the first level has been finished
	#endregion

	#region Private Fields
	private const string LOCKED_KEY = "wikiLocked";

	private bool p_locked = true;
	#endregion

	#region LOCK
	public void Lock()
	{
		this.p_locked = true;
		this.SetObjects(false, false);
	}

	public void Unlock()
	{
		this.p_locked = false;
		this.SetObjects(true, false);
	}

	// the first level has not been finished yet: the feature is locked and the pig stands on it
	public void OnPigShow()
	{
		this.p_locked = true;
		this.SetObjects(false, true);
	}

	private void SetObjects(bool unlocked, bool pig)
	{
		if(this.unlockedObject != null)
		{
			this.unlockedObject.SetActive(unlocked);
		}

		if(this.lockedObject != null)
		{
			this.lockedObject.SetActive(!unlocked && !pig);
		}

		if(this.pigObject != null)
		{
			this.pigObject.SetActive(pig);
		}
	}
	#endregion

	#region COLLIDER
	public void EnableCollider()
	{
		if(this.collider != null)
		{
			this.collider.enabled = true;
		}
	}

	public void DisableCollider()
	{
		if(this.collider != null)
		{
			this.collider.enabled = false;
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
		this.ShowBluePrint();
	}

	public void ShowBluePrint()
	{
		if(this.p_locked)
		{
			S_MapManager.instance().StartShowBluePrint(LOCKED_KEY, LOCKED_KEY);
		}
		else
		{
			S_MapManager.instance().StartShowBluePrint(this.titleKey, this.descKey, this.featurePrefab);
		}
	}
	#endregion
}
