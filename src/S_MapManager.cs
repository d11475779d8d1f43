/*
 * Runs the world-selection map: on start it reads save progress to lock or unlock map features,
 * spawns cogs and checkbox stickers per world, picks which world to show, and may play a
 * lab-completed sequence. It then moves the main camera between fixed per-world positions in
 * response to buttons, indicator clicks or a mouse drag that snaps to the nearest world.
 * worldMaps, cameraWorldPositions and worldSpriteIndicators are read with the same world index.
 * While the blueprint overlay is up (showingBluePrint), world selection and navigation calls do
 * nothing. Start, ShowMap and LabCompleted treat index 3 as the last world.
 */
using System.Collections;
using System.Xml;
using UnityEngine;
using Holoville.HOTween;

public class S_MapManager : S_Mono
{
	#region Public Fields
	public Camera mainCamera;
	public Camera secondaryCamera;

	public S_ButtonMappingMap mapUIMapping;
	public S_ButtonMapping bluePrintUIMapping;

	/// <summary>
	/// Read in parallel with cameraWorldPositions and worldSpriteIndicators, so the three arrays
	/// must share the same world order.
	/// </summary>
	public S_WorldMap[] worldMaps;
	public Vector3[] cameraWorldPositions;
	public PackedSprite[] worldSpriteIndicators;
	public BoxCollider deskCollder;

	public Transform mouseDragAnchor;

	/// <summary>
	/// Drag limits in world x; past a border the camera still moves when the drag pushes it back
	/// inward.
	/// </summary>
	public float leftCameraBorderX;
	public float rightCameraBorderX;

	public float snappingDragTime;
	public float snappingDragTimeDistanceThreshold;

	public UIBistateInteractivePanel guiPanel;
	public TextMesh animaCounter;
	/// <summary>
	/// Read once in Start from the save data and compared against each world's animaNeededToUnlock
	/// to decide which worlds are reachable.
	/// </summary>
	private int animaCollected;

	public UIPanel fadePanel;
	public UIPanel betaNotificationPanel;

	public UIButton previousWorldBtn;
	public S_GUI_SpriteElement previousWorldSpriteScript;

	public UIButton nextWorldBtn;
	public S_GUI_SpriteElement nextWorldSpriteScript;

	public S_MapFeature[] mapFeatureScripts;
	public GameObject pigRenderer;
	#endregion

	#region Private Serialized Fields
	[SerializeField]
	private float cameraTransitionTime = 0.2f;// time it takes for camera to move during world selection

	[SerializeField]
	private Renderer spriteManagerRenderer;

	[SerializeField]
	private GameObject cogNew;
	[SerializeField]
	private GameObject cogBrown;
	[SerializeField]
	private GameObject cogSilver;
	[SerializeField]
	private GameObject cogGold;

	[SerializeField]
	private Renderer featureBluePrint;
	/// <summary>
	/// Set before the first yield in ShowBluePrint and cleared in HideBluePrint after its first
	/// wait, so world switching stays blocked for the whole overlay lifetime.
	/// </summary>
	private bool showingBluePrint;
	[SerializeField]
	private Transform hideFeatureBluePrintButton;
	[SerializeField]
	private TextMesh featureBluePrintTitleLabel;
	[SerializeField]
	private TextMesh featureBluePrintDescLabel;

	[SerializeField]
	private Renderer questionMark;
	private GameObject featureObject;
	#endregion

	#region Private Fields
	/// <summary>
	/// Only the first map manager registers here; later ones destroy their own GameObject.
	/// </summary>
	private static S_MapManager Instance;
	private S_SaveManager saveManagerScript;
	private XmlNodeList allSaveNodesInSaveFile;
	
	private S_WorldMap currentSelectedWorldmap;
	public int currentWorldIndex;
	private int lastSelectedWorldIndex;
	/// <summary>
	/// Kept in the drag anchor's local x (relative to the camera), not in world x.
	/// </summary>
	private float lastDraggedMouseX;
	private float mouseDragDelta;
	private bool mouseOverGUI;
	private float currentDragTime;

	#endregion

	void Awake()
	{
		if(Instance)
		{
			Destroy(gameObject);
		}
		else
		{
			Instance = this;
		}

		// The blueprint starts fully transparent so ShowBluePrint can fade its alpha from 0 to 1.
		Color c = featureBluePrint.material.color;
		c.a = 0.0f;
		featureBluePrint.material.color = c;

		// add the secondary camera to ui manager so it can be used for ui rendering also
		UIManager.instance.AddCamera(this.secondaryCamera, this.secondaryCamera.cullingMask, float.PositiveInfinity, 1);
	}

	// Use this for initialization
	public void Start ()
	{
		this.fadePanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);

		this.saveManagerScript = S_SaveManager.instance;

		this.mapUIMapping.SetThisButtonMapping();
		S_LevelLoader.instance().SetLevelNumber(-1, false);
		this.animaCollected = this.saveManagerScript.GetAnimaCollected();
		this.animaCounter.text = this.animaCollected.ToString();

		this.InitMapFeatures();
		this.ShowMap();

		// check if this is the last world or the next world can be unlocked
		bool isLastWorldUnlocked = false;

		// The next world is reachable if this is the last world or enough anima is collected for
		// world index + 1; the index 3 check keeps the lookup from reading past the last world.
		if(this.currentWorldIndex == 3)
		{
			isLastWorldUnlocked = true;
		}
		else if(this.animaCollected >= this.worldMaps[this.currentWorldIndex + 1].animaNeededToUnlock)
		{
			isLastWorldUnlocked = true;
		}

		// Completion fires only when all 20 puzzle levels are finished, the next world is
		// reachable and completion is not yet saved; saving first keeps the sequence from
		// replaying on the next visit.
		if(this.saveManagerScript.GetFinishedLevelsInWorldNumber(this.currentWorldIndex, S_Brick_Manager.GameMode.Puzzle) == 20 && isLastWorldUnlocked && !this.saveManagerScript.GetIfWorldCompletedInfo(this.currentWorldIndex))// check if last lab was just completed, and update checkbox
		{
			this.saveManagerScript.SaveWorldCompleted(this.currentWorldIndex);

			StartCoroutine(this.LabCompleted());

			AudioController.PlayMusic("LabComplete");
		}
		else if(S_VideoManager.instance().GetIsPlayingMovie())// play cog new animation if a movie has been played to unlock an old cog
		{
			// Returning after a movie: the video is discarded and the first spawned cog of the
			// current world plays its new-cog animation.
			S_VideoManager.instance().DestroyCurrentVideo();

			StartCoroutine(this.worldMaps[this.currentWorldIndex].GetSpawnedCog(0).AnimateCogNewInNewWorld());
		}
		else
		{
			if(this.saveManagerScript.GetFinishedLevelsInWorldNumber(2, S_Brick_Manager.GameMode.Puzzle) == 1)
			{
				this.ShowBetaNotification();
			}

			AudioController.PlayMusic("CheezyLovePuzzle");
		}
	}
	
	public void ShowBetaNotification()
	{
		this.betaNotificationPanel.BringIn();
	}

	public void HideBetaNotification()
	{
		this.betaNotificationPanel.Dismiss();
	}

	/// <summary>
	/// Features are checked in array order against the level each unlocks after, encoded as lab *
	/// 20 + level; for example unlockAfterLevel 45 gives lab 2, level 5. The first unfinished one
	/// locks itself and every later feature.
	/// </summary>
	public void InitMapFeatures()
	{
		int featureLabNumber = 0;
		int featureLevelNumber = 0;

		// check if first lab is unlocked, if not show pig on every feature, else unlock all features that have been unlocked
		if(!this.saveManagerScript.GetUnlockedLevelsInWorld(0, S_Brick_Manager.GameMode.Puzzle).Contains(0))
		{
			// unlock every feature going from left to right
			foreach(S_MapFeature mapFeature in this.mapFeatureScripts)
			{
				mapFeature.OnPigShow();
			}

			// dismiss gui because this is the right position of the starting lab level 1(same position as other gameobjects)
			this.DismissGUI();
		}
		else // lab 1 has been unlocked, so unlock all other features that have been unlocked
		{
			this.pigRenderer.SetActive(false);

			for(int i = 0; i < this.mapFeatureScripts.Length; i++)
			{
				featureLabNumber = this.mapFeatureScripts[i].unlockAfterLevel / 20;
				featureLevelNumber = this.mapFeatureScripts[i].unlockAfterLevel % 20;

				// check if completed last level in lab
				if(this.saveManagerScript.IsLevelFinished(featureLabNumber, featureLevelNumber, S_Brick_Manager.GameMode.Puzzle)) // is unlocked
				{
					this.mapFeatureScripts[i].Unlock();
				}
				else // if at this point the level has not been complete, lock this and all following features and stop checking
				{
					for(int j = i; j < this.mapFeatureScripts.Length; j++)
					{
						this.mapFeatureScripts[j].Lock();
					}
					break;
				}
			}
		}
	}

	public void StartShowBluePrint(string titleKey, string descKey, GameObject featurePrefab = null)
	{
		StartCoroutine(ShowBluePrint(titleKey, descKey, featurePrefab));
	}

	public void StartHideBluePrint()
	{
		StartCoroutine(HideBluePrint());
	}

	/// <summary>
	/// Timeline: blueprint fades in over 0.5s, then the fade panel comes in and the feature scales
	/// to 90% of its prefab scale, then after another 0.5s the localized labels appear and the hide
	/// button grows. A call while already showing does nothing.
	/// </summary>
	public IEnumerator ShowBluePrint(string titleKey, string descKey, GameObject featurePrefab)
	{
		if(!this.showingBluePrint)
		{
			this.bluePrintUIMapping.SetThisButtonMapping();

            // The "wikiLocked" key shows the question mark instead of spawning a prefab, so
            // featurePrefab may be null on that path.
            if (titleKey == "wikiLocked")
            {
                this.questionMark.enabled = true;
            }
            else
            {
                // spawn feature prefab on top of blueprint showing sprite and set its transform
                this.featureObject = Instantiate(featurePrefab) as GameObject;
                Transform featureTransform = this.featureObject.transform;
                featureTransform.localScale = Vector3.zero;
                featureTransform.parent = this.featureBluePrint.transform;

                // get question mark sprite position and set feature's position to it
                Vector3 screenPos = new Vector3();
                // The question mark is drawn by the GUI camera, so its position goes through
                // screen space into the main camera's world space to place the feature at the same
                // spot on screen.
                screenPos = S_GUIManager.instance().guiCamera.WorldToScreenPoint(new Vector3(questionMark.transform.position.x, questionMark.transform.position.y, 0));
                Vector3 worldPos = this.mainCamera.ScreenToWorldPoint(screenPos);
                featureTransform.position = worldPos;

                // get local position in feature blueprint of world position of feature prefab... add offset of gameobject world position
                Vector3 localPos = featureTransform.localPosition;
                // The prefab's own world position is added as an offset; z is then forced to -40
                // and y raised by 1.5 in the blueprint's local space.
                localPos = localPos + featurePrefab.transform.position;
                localPos.z = -40f;
                localPos.y = localPos.y + 1.5f;
                featureTransform.localPosition = localPos;
            }

			// show feature blueprint sprite using HOTween
			Color c = this.featureBluePrint.material.color;
			c.a = 1;
			AudioController.Play("BluePrint");
			HOTween.To(this.featureBluePrint.material, 0.5f, new TweenParms().Prop("color", c).Ease(EaseType.Linear));
			this.showingBluePrint = true;

			yield return new WaitForSeconds(0.5f);
			// Move in GUI for blueprint
			this.fadePanel.StartTransition(UIPanelManager.SHOW_MODE.BringInBack);

            if (this.featureObject != null)
            {
                HOTween.To(this.featureObject.transform, 0.5f, new TweenParms().Prop("localScale", featurePrefab.transform.localScale * 0.9f));
            }

			yield return new WaitForSeconds(0.5f);
			this.featureBluePrintTitleLabel.text = S_Locals.instance.GetCurrentLanguageString(titleKey);
			this.featureBluePrintDescLabel.text = S_Locals.instance.GetCurrentLanguageString(descKey);
			HOTween.To(this.hideFeatureBluePrintButton, 0.5f, new TweenParms().Prop("localScale", new Vector3(0.5f, 0.5f, 0.5f)));
		}
	}

	/// <summary>
	/// Restores the map button mapping at once, then waits 0.5s for the fade panel before fading
	/// and clearing the blueprint; a call while nothing is shown does nothing.
	/// </summary>
	public IEnumerator HideBluePrint()
	{
		if(this.showingBluePrint)
		{
			this.mapUIMapping.SetThisButtonMapping();
			this.fadePanel.StartTransition(UIPanelManager.SHOW_MODE.DismissBack);
			yield return new WaitForSeconds(0.5f);
			Color c = this.featureBluePrint.material.color;
			c.a = 0;
			HOTween.To(this.featureBluePrint.material, 0.5f, new TweenParms().Prop("color", c).Ease(EaseType.Linear));
			this.showingBluePrint = false;
			this.featureBluePrintTitleLabel.text = string.Empty;
			this.featureBluePrintDescLabel.text = string.Empty;
			this.questionMark.enabled = false;
			Destroy(this.featureObject);
			this.hideFeatureBluePrintButton.localScale = Vector3.zero;
		}
	}

	public void ShowMap()
	{
		// Cogs and stickers are spawned before selecting a world, so the selected world's ShowCogs
		// acts on spawned cogs.
		this.SpawnCogsAndStickers();

		bool isWorldCompleted = false;
		int worldNumber = S_LevelLoader.instance().GetWorldNumber();

		// A negative world number means no world was requested: the first world that is not
		// completed, or whose successor needs more anima than collected, is shown. For example,
		// with world 0 completed, world 1 needing 10 anima and 5 collected, world 0 is selected.
		// Mathf.Min(i + 1, 3) makes world 3 compare against its own threshold.
		if(worldNumber < 0)
		{
			// select new lab depending of the last lab that has been completed
			for(int i = 0; i < 4; i++)
			{
				isWorldCompleted = this.saveManagerScript.GetIfWorldCompletedInfo(i);

				// check if this lab has been completed, and if the next lab can be unlocked
				if(!isWorldCompleted || this.animaCollected < this.worldMaps[Mathf.Min(i + 1, 3)].animaNeededToUnlock)
				{
					// show this lab and then stop the search
					this.SelectWorld(i, true);
					return;
				}
			}

			// show latest lab if all previous ones have been completed
			this.SelectWorld(3, true);
		}

		else // show map of given world number
		{
			this.SelectWorld(worldNumber, true);
		}
	}

	public void GoToLevel()
	{
		this.DismissGUI();
		// Removes the camera that Awake registered with the same index 1.
		UIManager.instance.RemoveCamera(1);
	}

	public void ReturnToMainMenu()
	{
		// Colliders are turned off first so features and cogs cannot be clicked while the menu
		// scene loads.
		foreach(S_MapFeature mapFeatureScript in this.mapFeatureScripts)
		{
			mapFeatureScript.DisableCollider();
		}

		this.currentSelectedWorldmap.EnableAllCogColliders(false);
		this.DismissGUI();
		UIManager.instance.RemoveCamera(1);
		S_LevelLoader.instance().LoadScene("menu", "mapa", true);
	}

	/// <summary>
	/// Worlds are walked in order. Cogs spawn only for a leading run in which each world's
	/// SpawnAvailableLevels succeeded and the anima covered its successor. The first world after
	/// the run gets its previous-world checkbox on only if spawning succeeded, and every world past
	/// that gets it off. The anima checkbox stays on for each following world while the collected
	/// anima keeps covering the next threshold.
	/// </summary>
	public void SpawnCogsAndStickers()
	{
		bool displayPreviousWorldCheckbox = true;
		bool displayAnimaCollectedCheckbox = true;
		for(int i = 0; i < this.worldMaps.Length; i++)
		{
			if(displayPreviousWorldCheckbox && displayAnimaCollectedCheckbox)
			{
				this.worldMaps[i].SetToDoSticker(false);
				// spawn all cogs
				if(!this.worldMaps[i].SpawnAvailableLevels())// spawn cogs
				{
					displayPreviousWorldCheckbox = false;
				}

				// check if can unlock next lab, then Display anim collected, otherwise break and stop checking
				if(this.animaCollected < this.worldMaps[Mathf.Min(i + 1, 3)].animaNeededToUnlock)
				{
					displayAnimaCollectedCheckbox = false;
				}
			}
			else
			{
				// display previous world completed
				if(displayPreviousWorldCheckbox)
				{
					this.worldMaps[i].SetPreviousWorldCompletedCheckbox(true);
					displayPreviousWorldCheckbox = false;
				}
				else
				{
					this.worldMaps[i].SetPreviousWorldCompletedCheckbox(false);
				}

				// display anima collected
				// check if can unlock next lab, then Display anim collected, otherwise break and stop checking
				if(displayAnimaCollectedCheckbox)
				{
					this.worldMaps[i].SetAnimaCollectedCheckbox(true);

					if(this.animaCollected < this.worldMaps[Mathf.Min(i + 1, 3)].animaNeededToUnlock)
					{
						displayAnimaCollectedCheckbox = false;
					}
				}
				else
				{
					this.worldMaps[i].SetAnimaCollectedCheckbox(false);
				}
			}
		}
	}

	/// <summary>
	/// Does nothing while the blueprint is shown, but NextWorld and PreviousWorld change
	/// currentWorldIndex before calling this, so they check the flag themselves.
	/// </summary>
	private void SelectWorldIndicatorAndMoveCamera(int worldIndex, bool immediateCameraMove = false, bool showCogs = true)
	{
		if(!this.showingBluePrint)
		{
			this.currentSelectedWorldmap = this.worldMaps[worldIndex];
			this.MoveCamera(worldIndex, immediateCameraMove);
			this.SelectWorldSpriteIndicator(worldIndex);
			this.currentSelectedWorldmap.ShowCogs(showCogs);
		}
	}

	/// <summary>
	/// Previous and next buttons are hidden at the first and last index. A non-immediate move
	/// tweens over cameraTransitionTime with id "MapMovement"; an immediate one sets the position
	/// directly.
	/// </summary>
	private void MoveCamera(int worldIndex, bool immediate = false)
	{
		// change gui depending on which lab is current
		if(worldIndex == 0)
		{
			this.StartCoroutine(EnablePreviousWorldButton(false));
			this.StartCoroutine(EnableNextWorldButton(true));
		}
		else if(worldIndex == this.worldMaps.Length - 1)
		{
			this.StartCoroutine(EnablePreviousWorldButton(true));
			this.StartCoroutine(EnableNextWorldButton(false));
		}
		else
		{
			this.StartCoroutine(EnablePreviousWorldButton(true));
			this.StartCoroutine(EnableNextWorldButton(true));
		}

		if(!immediate)
		{
			HOTween.To(this.mainCamera.transform, this.cameraTransitionTime, new TweenParms().Prop("position", this.cameraWorldPositions[worldIndex]).Ease(EaseType.EaseOutSine).Id("MapMovement"));
		}
		else
		{
			this.mainCamera.transform.position = this.cameraWorldPositions[worldIndex];
		}
	}

	/// <summary>
	/// Updates the index and indicator without moving the camera, so the drag can keep control of
	/// the camera position.
	/// </summary>
	private void SelectWorldIndicator(int worldIndex)
	{
		this.currentWorldIndex = worldIndex;
		this.currentSelectedWorldmap = this.worldMaps[worldIndex];

		this.SelectWorldSpriteIndicator(worldIndex);
	}

	// use StartCoroutine to call this method
	private IEnumerator EnablePreviousWorldButton(bool ifEnable)
	{
		if(!ifEnable)
		{
			if(this.previousWorldSpriteScript.IsInititated())
			{
				this.previousWorldBtn.controlIsEnabled = ifEnable;
				this.previousWorldBtn.Hide(!ifEnable);
			}
			else
			{
				while(!this.previousWorldSpriteScript.IsInititated())
				{
					yield return StartCoroutine(WaitForFrameEnd());		
				}

				this.previousWorldBtn.controlIsEnabled = ifEnable;
				this.previousWorldBtn.Hide(!ifEnable);
			}
		}
		else
		{
			this.previousWorldBtn.controlIsEnabled = ifEnable;
			this.previousWorldBtn.Hide(!ifEnable);
		}
	}

	// use StartCoroutine to call this method
	private IEnumerator EnableNextWorldButton(bool ifEnable)
	{
		if(!ifEnable)
		{
			if(this.nextWorldSpriteScript.IsInititated())
			{
				this.nextWorldBtn.controlIsEnabled = ifEnable;
				this.nextWorldBtn.Hide(!ifEnable);
			}
			else
			{
				while(!this.nextWorldSpriteScript.IsInititated())
				{
					yield return StartCoroutine(WaitForFrameEnd());		
				}

				this.nextWorldBtn.controlIsEnabled = ifEnable;
				this.nextWorldBtn.Hide(!ifEnable);
			}
		}
		else
		{
			this.nextWorldBtn.controlIsEnabled = ifEnable;
			this.nextWorldBtn.Hide(!ifEnable);
		}
	}

	/// <summary>
	/// Behaves like NextWorld with showCogs set to true.
	/// </summary>
	private void NextWorldFromButton()
	{
		if(this.currentWorldIndex < this.worldMaps.Length - 1 && !this.showingBluePrint)
		{
			this.currentWorldIndex++;

			this.SelectWorldIndicatorAndMoveCamera(this.currentWorldIndex, false, true);
		}
	}

	/// <summary>
	/// LabCompleted passes false so the next world is reached without showing its cogs.
	/// </summary>
	public void NextWorld(bool showCogs = true)
	{
		if(this.currentWorldIndex < this.worldMaps.Length - 1 && !this.showingBluePrint)
		{
			this.currentWorldIndex++;

			this.SelectWorldIndicatorAndMoveCamera(this.currentWorldIndex, false, showCogs);
		}
	}

	public void PreviousWorld()
	{
		if(this.currentWorldIndex > 0 && !this.showingBluePrint)
		{
			this.currentWorldIndex--;
			this.SelectWorldIndicatorAndMoveCamera(this.currentWorldIndex, false, true);
		}
	}

	public void SelectWorld(int worldIndex, bool immediateCameraMove = false)
	{
		if(!this.showingBluePrint)
		{
			this.currentWorldIndex = worldIndex;
			this.SelectWorldIndicatorAndMoveCamera(this.currentWorldIndex, immediateCameraMove, true);
		}
	}
	
	/// <summary>
	/// The hovered indicator goes to scale 1 and the others to 0.6; an index matching no world
	/// shrinks all of them.
	/// </summary>
	public void HoverOverWorldSpriteIndicator(int worldIndex, float time)
	{
		for(int i = 0; i < this.worldMaps.Length; i++)
		{
			if(i == worldIndex)
			{
				this.SetWorldIndicatorScale(i, 1, time);
			}
			else
			{
				this.SetWorldIndicatorScale(i, 0.6f, time);
			}
		}
	}
	
	private void SelectWorldSpriteIndicator(int worldIndex)
	{
		for(int i = 0; i < this.worldMaps.Length; i++)
		{
			if(i == worldIndex)
			{
				this.SetWorldIndicatorState(i, "Active");
			}
			else
			{
				this.SetWorldIndicatorState(i, "Idle");
			}
		}
	}
	
	private void SetWorldIndicatorState(int worldIndex, string animationName)
	{
		this.worldSpriteIndicators[worldIndex].PlayAnim(animationName);
	}
	
	private void SetWorldIndicatorScale(int worldIndex, float xySize, float time)
	{
		// Only x and y follow xySize; z is always set to 1.
		HOTween.To(this.worldSpriteIndicators[worldIndex].transform, time, new TweenParms().Prop("localScale", new Vector3(xySize, xySize, 1f)).Ease(EaseType.Linear));
	}

	public void DismissGUI()
	{
		this.guiPanel.Dismiss();
		// The anima counter is a separate renderer, so it is hidden here alongside the panel.
		this.animaCounter.renderer.enabled = false;
	}

	public void BringInGUI()
	{
		this.guiPanel.BringIn();

		this.animaCounter.renderer.enabled = true;
	}

	/// <summary>
	/// Disables all colliders, hides the GUI and waits for the cogs to rotate, then starts the
	/// reverse rotation without waiting and re-enables input.
	/// </summary>
	private IEnumerator LabCompleted()
	{
		// send cogs down
		foreach(S_MapFeature feature in this.mapFeatureScripts)
		{
			feature.DisableCollider();
		}

		this.currentSelectedWorldmap.EnableAllCogColliders(false);

		yield return new WaitForSeconds(0.5f);
		this.DismissGUI();
		this.animaCounter.renderer.enabled = false;

		yield return StartCoroutine(this.currentSelectedWorldmap.RotateAllCogs(true, 0.1f));
		yield return new WaitForSeconds(0.25f);

		StartCoroutine(this.currentSelectedWorldmap.RotateAllCogs(false, 0.0f));
		this.currentSelectedWorldmap.EnableAllCogColliders(true);
		foreach(S_MapFeature feature in this.mapFeatureScripts)
		{
			feature.EnableCollider();
		}

		// Show next world map
		if(this.currentWorldIndex != 3)
		{
			this.worldMaps[this.currentWorldIndex+1].SetToDoSticker(true);
			this.worldMaps[this.currentWorldIndex+1].SetPreviousWorldCompletedCheckbox(false);
			this.worldMaps[this.currentWorldIndex+1].SetAnimaCollectedCheckbox(false);
			this.NextWorld(false);

			yield return new WaitForSeconds(cameraTransitionTime + 0.5f);

			// Show checkboxes of this lab and next by doing animation (next one off to on)
			yield return StartCoroutine(this.worldMaps[this.currentWorldIndex].AnimateCheckboxes());

			this.fadePanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
			// Clearing the world number makes ShowMap choose the world from save progress on the
			// next visit.
			S_LevelLoader.instance().SetWorldNumber(-1);

			yield return new WaitForSeconds(0.5f);
			S_VideoManager.instance().PlayVideo(S_VideoManager.VideoType.NEW_WORLD, "mapa", true, false, false);
		}
		else
		{
			yield return new WaitForSeconds(cameraTransitionTime);
			AudioController.Stop("LabComplete", 0.5f);

			this.BringInGUI();
			yield return new WaitForSeconds(0.5f);

			AudioController.PlayMusic("CheezyLovePuzzle");
		}
	}

	/// <summary>
	/// The anchor is parented to the camera, so its local x measures the pointer relative to the
	/// camera, and moving the camera by minus the delta keeps the desk under the pointer. Border
	/// example: with the camera at leftCameraBorderX, a delta of +0.3 is refused, while -0.3 moves
	/// the camera 0.3 right.
	/// </summary>
	IEnumerator DragCameraCoroutine()
	{
		this.currentDragTime = 0.0f;

		this.mouseDragAnchor.parent = this.mainCamera.transform;
		Ray mouseRay = this.mainCamera.ScreenPointToRay(Input.mousePosition + Vector3.forward); // save this ray for multiple checks
		RaycastHit hitInfo;
		float currentMouseX = 0;
		int currentWorldIndex = 0;

		// If no ray ever hits the desk, currentWorldIndex stays 0 and the release snaps to world
		// 0.
		if(this.deskCollder.Raycast(mouseRay, out hitInfo, Mathf.Infinity)) // intersect the collider
		{
			this.mouseDragAnchor.position = hitInfo.point;
			currentMouseX = this.mouseDragAnchor.localPosition.x;

			currentWorldIndex = this.IndexOfWorldMapClosestToCamera();

			this.lastDraggedMouseX = currentMouseX;
			this.lastSelectedWorldIndex = currentWorldIndex;
		}

		while(Input.GetMouseButton(0))
		{
			mouseRay = this.mainCamera.ScreenPointToRay(Input.mousePosition + Vector3.forward); // save this ray for multiple checks

			if(this.deskCollder.Raycast(mouseRay, out hitInfo, Mathf.Infinity)) // intersect the collider
			{
				this.mouseDragAnchor.position = hitInfo.point;
				currentMouseX = this.mouseDragAnchor.localPosition.x;

				if(currentMouseX != this.lastDraggedMouseX) // mouse pos has changed, move camera in the process
				{
					this.mouseDragDelta = currentMouseX - this.lastDraggedMouseX;

					if((this.mainCamera.transform.position.x > this.leftCameraBorderX || this.mouseDragDelta < 0) && (this.mainCamera.transform.position.x < this.rightCameraBorderX || this.mouseDragDelta > 0))
					{
						this.mainCamera.transform.position = this.mainCamera.transform.position - new Vector3(this.mouseDragDelta, 0, 0);
					}

					this.lastDraggedMouseX = currentMouseX;

					// calculate what world it will most likely end on, and show its selected
					currentWorldIndex = this.IndexOfWorldMapClosestToCamera();

					// The indicator changes as soon as another world becomes nearest, before the
					// drag ends.
					if(currentWorldIndex != this.lastSelectedWorldIndex)
					{
						this.lastSelectedWorldIndex = currentWorldIndex;
						this.worldMaps[currentWorldIndex].ShowCogs(true);
						this.SelectWorldIndicator(currentWorldIndex);
					}
				}
			}

			this.currentDragTime += Time.deltaTime;

			yield return StartCoroutine(WaitForFrame());
		}

		// Dragging ends on mouse release; the anchor is returned to this object and the camera
		// tweens to the nearest world.
		this.mouseDragAnchor.parent = this.transform;

		// dragging stopped, snap to the closest world
		this.SelectWorldIndicatorAndMoveCamera(currentWorldIndex, false, true);
	}
	
	public int GetCurrentWorldIndex()
	{
		return this.currentWorldIndex;
	}

	/// <summary>
	/// Compares x only; on equal distance the lower index wins because the test is strict.
	/// </summary>
	private int IndexOfWorldMapClosestToCamera()
	{
		int tempIndex = 0;
		float tempLeastDistance = float.PositiveInfinity;
		float tempDistance = 0;

		for(int i = 0; i < this.cameraWorldPositions.Length; i++)
		{
			tempDistance = Mathf.Abs(this.cameraWorldPositions[i].x - this.mainCamera.transform.position.x);

			if(tempDistance < tempLeastDistance)
			{
				tempLeastDistance = tempDistance;
				tempIndex = i;
			}
		}

		return tempIndex;
	}

	public void SetMouseOverGUI(bool newValue)
	{
		this.mouseOverGUI = newValue;
	}

	public static S_MapManager instance()
	{
		return Instance;
	}

	public GameObject GetCogPrefab(S_Cog.CogType type)
	{
		switch(type)
		{
			case S_Cog.CogType.GOLD:

				return this.cogGold;

			case S_Cog.CogType.SILVER:

				return this.cogSilver;

			case S_Cog.CogType.BROWN:

				return this.cogBrown;

			case S_Cog.CogType.NEW:

				return this.cogNew;

		}

		// Any cog type not listed above falls back to the brown prefab.
		return this.cogBrown;
	}
}
