/*
 * Runs the level editor's interface. It holds the current editing mode, walks the modal dialogs
 * for saving, quitting and playing, keeps the puzzle brick list and the arcade brick-type flags,
 * and passes edits on to S_Brick_ManagerEditor (editorScript) and S_MouseCraftEditor. Start
 * fetches editorScript and starts two endless coroutines: one keeps the tile ghost under the mouse
 * and handles right-button removal, the other maps Escape and Return to the shown dialog's
 * buttons. Mode changes made here go through SetCurrentEditorStatus, which starts the matching
 * editor routine, swaps the cursor and syncs the toggle buttons. Saving is a coroutine chain that
 * captures a thumbnail, writes the level and then runs the pending action.
 */
using System;
using System.Collections;
using System.Collections.Generic; 
using System.IO;
using System.Linq;
using UnityEngine;
/// <summary>
/// Only one instance is kept: Awake stores the first in the static Instance, which instance()
/// returns, and destroys the game objects of later ones.
/// </summary>
public class S_LevelEditor : S_Mono {


	/// <summary>
	/// The editing mode. SetCurrentEditorStatus acts on a change, and picking the mode that is
	/// already active switches back to INTERACT. ControlGhostColor uses the mode to decide where
	/// the ghost accepts input.
	/// </summary>
	public enum EditorStatus
	{
		BUILD_WATER,
		BUILD_ACID,
		BUILD_STATIC,
		INSERT_STAR,
		INSERT_DESTROYS,
		INSERT_BRICKS,
		DESTROY_MODE,
		INTERACT,
		MOVE,
		INSERT_RAT,
		CHOOSE_BG
	}


	/// <summary>
	/// Says what SaveLevelAndCaptureScreen does once the level is written. The value is carried in
	/// pendingAction across dialog steps.
	/// </summary>
	public enum ActionToPerformAfterSave
	{
		DISMISS_ALL,
		QUIT_GAME,
		QUIT_TO_MENU,
		PLAY
	}
	/// <summary>
	/// Set to QUIT_TO_MENU by PresentQuitToMenuWindow and to QUIT_GAME by PresentQuitGameWindow and
	/// OnApplicationQuit. Any cancel resets it to DISMISS_ALL, which is also its default as the
	/// first enum member.
	/// </summary>
	private ActionToPerformAfterSave pendingAction;

	public S_ButtonMapping levelEditorButtonMapping;
	public GameObject tileGhostPrefab;
	private Transform tileGhostTransform;
	[HideInInspector]
	public S_TileGhost tileGhostScript;
	public S_MovableObject currentMovableObject;
	public Vector2 currentSelectedArrayIndex;

	//Brick popupmenu
	public string[] brickTypeStrings = new string[]{"Normal","Jelly","Crumbling","Explosive","Voltage"};
	/// <summary>
	/// Assigned in Start from S_Brick_ManagerEditor.instance(), so any method that reads it needs
	/// Start to have run first.
	/// </summary>
	private S_Brick_ManagerEditor editorScript;

	//Singleton
	private static S_LevelEditor Instance;

	/// <summary>
	/// Level width in grid columns. It is read from the manager in Start, and the size buttons keep
	/// it between 15 and 99.
	/// </summary>
	private int arrayWidthHolder;
	public EditorStatus currentEditorStatus;

	/// <summary>
	/// One entry per shape and type pair, each with a quantity. Every change is mirrored to
	/// S_MouseCraftEditor through SetPuzzleBrick or RemovePuzzleBrick.
	/// </summary>
	public List<PUZZLEBRICK_INFO> bricksPuzzle;
	/// <summary>
	/// Set by TypeSelected (0 to 6) and cast to S_Brick.BrickType when bricks are spawned or added
	/// to the puzzle.
	/// </summary>
	private int brickTypeIndex;

	public Transform modalWindowsRoot;

	/// <summary>
	/// Flags indexed like the five type toggles: 0 normal, 1 jelly, 2 crumbling, 3 explosive, 4
	/// voltage. IsLevelValid requires at least one flag to be true.
	/// </summary>
	public bool[] brickTypesArcade = new bool[5];


	public S_GUI_SpriteElement contextTypeMenu;
	/// <summary>
	/// Shape chosen by the BrickXButtonPressed handlers, 0 to 6, which also indexes brickButtons.
	/// </summary>
	private int brickShapeIndex;

	public S_GUI_SpriteElement[] brickButtons;

	public TextMesh levelSizeTexMesh;

	public UIStateToggleBtn normalToggle;
	public UIStateToggleBtn jellyToggle;
	public UIStateToggleBtn crumblingToggle;
	public UIStateToggleBtn explosiveToggle;
	public UIStateToggleBtn voltageToggle;
	public UIStateToggleBtn modeToggle;

	public UIBistateInteractivePanel fadePanel;
	public UIBistateInteractivePanel arcadeTypesPanel;
	public UIBistateInteractivePanel puzzleBricksPanel;
	public UIPanel destroyCounterPanel;

	public GameObject increaseLevelSizeButton;
	public GameObject decreaseLevelSizeButton;
	public GameObject increaseDestroyQuantityButton;
	public GameObject decreaseDestroyQuantityButton;
	/// <summary>
	/// Visible slots of the puzzle list. They show a window over bricksPuzzle that starts at
	/// currentPuzzleBricksAnchor.
	/// </summary>
	public S_PuzzleBrickListItem[] listItems;

	/// <summary>
	/// Index in bricksPuzzle of the entry shown in slot 0. The scroll buttons keep it at 0 or more
	/// and stop moving right once the last entry is visible.
	/// </summary>
	private int currentPuzzleBricksAnchor;
	private S_PuzzleBrickListItem currentListItemToChangeQuantity;
	
	public TextMesh destroyNumberLabel;


	
	public UIPanel infoWindow;
	public UIPanel quitWindow;
	public UIPanel saveWindow;
	public UIPanel warningsWindow;
	public UIPanel warningClearAllWindow;
	public UIPanel quitAndSaveWindow;
	public UIPanel warningOverWriteSave;
	/// <summary>
	/// The dialog currently up, or null when none is. ListenForInputFromModalWindows routes Escape
	/// and Return by this field.
	/// </summary>
	[HideInInspector]public UIPanel currentDisplayedPanel;

	public UITextField levelNameTextField;
	public TextMesh warningsTextMesh;
	private bool levelWasSaved;

	private bool stopAbsoluteQuit;
	
	private bool savingFromQuitMenu;
	private bool savingFromQuitAbsolute;
	private bool savingFromPlay;
	
	private string levelName = "Enter level name!";
	/// <summary>
	/// Decides where OK on the warnings window leads: back to the save dialog after a name warning,
	/// otherwise everything is closed.
	/// </summary>
	private bool lastWarningWasAboutName;
	/// <summary>
	/// Filled by IsLevelValid. Each failed check returns at once, so it holds at most one message.
	/// </summary>
	private List<string> warnings = new List<string>();
	
	/// <summary>
	/// Sentinel shape index that no button passes (they pass 0 to 6). This makes the next shape
	/// button press open the type menu, while pressing the same button twice closes it.
	/// </summary>
	private int lastBrickShapeIndex = 666;

	public UIStateToggleBtn acidButton;
	public UIStateToggleBtn cheeseButton;
	public UIStateToggleBtn reelButton;
	public UIStateToggleBtn animaButton;
	public UIStateToggleBtn waterButton;
	public UIStateToggleBtn staticButton;
	public UIStateToggleBtn destroyButton;
	public UIStateToggleBtn ratButton;
	public UIStateToggleBtn backgroundButton;
	
	/// <summary>
	/// Names of existing custom levels, checked by LevelWithNameExists. It is refreshed after every
	/// save.
	/// </summary>
	private string[] namesArray;
	/// <summary>
	/// Name the level was loaded or last saved under. Saving again under this name skips the
	/// overwrite warning even though the name exists.
	/// </summary>
	private string lastLevelSavedName = string.Empty;



	public PackedSprite labBackgroundIcon;
	public UIRadioBtn lab1RadioBtn;
	public UIRadioBtn lab2RadioBtn;
	public UIRadioBtn lab3RadioBtn;
	public UIRadioBtn lab4RadioBtn;
	public UIBistateInteractivePanel labChoosePanel;
	/// <summary>
	/// Thumbnail made by CaptureSmallScreenshot, resized to 550 by 350 and passed along when the
	/// level is saved.
	/// </summary>
	private Texture2D currentCapturedImage;
	
	/// <summary>
	/// Grid cell under the mouse, updated every frame by MouseGhostUpdate. The cheese and reel
	/// spawners and the ghost checks read it.
	/// </summary>
	private Vector2 currentMouseIndex = Vector2.zero;

	// MANAGER
	public void HideAllModalWindows () {
		
		// Unlike DismissModalWindows, which dismisses at once, this plays the DismissBack
		// transition on each dialog. Start and the screenshot path use it.
		fadePanel.StartTransition(UIPanelManager.SHOW_MODE.DismissBack);

		infoWindow.StartTransition(UIPanelManager.SHOW_MODE.DismissBack);
		quitWindow.StartTransition(UIPanelManager.SHOW_MODE.DismissBack);
		saveWindow.StartTransition(UIPanelManager.SHOW_MODE.DismissBack);
		warningsWindow.StartTransition(UIPanelManager.SHOW_MODE.DismissBack);
		warningClearAllWindow.StartTransition(UIPanelManager.SHOW_MODE.DismissBack);
		quitAndSaveWindow.StartTransition(UIPanelManager.SHOW_MODE.DismissBack);
		warningOverWriteSave.StartTransition(UIPanelManager.SHOW_MODE.DismissBack);
		
		currentDisplayedPanel = null;

		labChoosePanel.Dismiss();
		
		// Invoke finds the method by its string name 0.5 s later, so renaming
		// MoveModalWindowsToGUILayer would quietly stop this call.
		Invoke("MoveModalWindowsToGUILayer",0.5f);
	}
	public void MoveModalWindowsToGUILayer() {
		//move the UI to the GUI layer so it can be seen.
		int guiLayerIndex = LayerMask.NameToLayer("GUI");
		// The move is skipped when the root is already on the "GUI" layer. Otherwise the helper
		// relayers the root and its children.
		if (modalWindowsRoot.gameObject.layer != guiLayerIndex) {
			S_Helper.MoveToLayerRecursively(modalWindowsRoot, guiLayerIndex);
		}
	}
	/// <summary>
	/// Closes every dialog and the fade at once. currentDisplayedPanel is cleared so Escape and
	/// Return do nothing until another dialog opens.
	/// </summary>
	public void DismissModalWindows () {
		labChoosePanel.Dismiss();
		fadePanel.Dismiss();
		
		infoWindow.Dismiss();
		quitWindow.Dismiss();
		saveWindow.Dismiss();
		warningsWindow.Dismiss();
		warningClearAllWindow.Dismiss();
		quitAndSaveWindow.Dismiss();
		warningOverWriteSave.Dismiss();
		
		currentDisplayedPanel = null;
	}
	/// <summary>
	/// Each Show method follows the same pattern: close the lab panel, bring in the fade and one
	/// dialog, dismiss the rest, and record the shown dialog in currentDisplayedPanel for keyboard
	/// routing.
	/// </summary>
	public void ShowQuitAndSaveWindow () {
		labChoosePanel.Dismiss();
		fadePanel.BringIn();
		
		infoWindow.Dismiss();
		quitWindow.Dismiss();
		saveWindow.Dismiss();
		warningsWindow.Dismiss();
		warningClearAllWindow.Dismiss();
		quitAndSaveWindow.BringIn();
		warningOverWriteSave.Dismiss();
		
		
		currentDisplayedPanel = quitAndSaveWindow;
	}
	public void ShowInfoWindow () {
		labChoosePanel.Dismiss();
		fadePanel.BringIn();
		
		infoWindow.BringIn();
		quitWindow.Dismiss();
		saveWindow.Dismiss();
		warningsWindow.Dismiss();
		warningClearAllWindow.Dismiss();
		quitAndSaveWindow.Dismiss();
		warningOverWriteSave.Dismiss();
		
		
		
		currentDisplayedPanel = infoWindow;
	}
	public void ShowQuitWindow () {
		labChoosePanel.Dismiss();
		fadePanel.BringIn();
		
		quitWindow.BringIn();
		infoWindow.Dismiss();
		saveWindow.Dismiss();
		warningsWindow.Dismiss();
		warningClearAllWindow.Dismiss();
		quitAndSaveWindow.Dismiss();
		warningOverWriteSave.Dismiss();

		currentDisplayedPanel = quitWindow;
	}
	public void ShowSaveWindow () {
		labChoosePanel.Dismiss();
		fadePanel.BringIn();
		
		// The temporary delegate focuses the name field when this transition runs, so the player
		// can type a name straight away.
		saveWindow.AddTempTransitionDelegate(ShowSaveWindowTransitionDelegate);
		// The screenshot code shrinks this window to zero scale, so its scale is restored before
		// it is shown again.
		saveWindow.transform.localScale = Vector3.one;
		saveWindow.BringIn();

		quitWindow.Dismiss();
		infoWindow.Dismiss();
		warningsWindow.Dismiss();
		warningClearAllWindow.Dismiss();
		quitAndSaveWindow.Dismiss();
		warningOverWriteSave.Dismiss();
		
		currentDisplayedPanel = saveWindow;
	}
	
	/// <summary>
	/// Hands keyboard focus to the level name field. TextFieldCommitDelegate then treats a commit
	/// as pressing Save.
	/// </summary>
	private void ShowSaveWindowTransitionDelegate (UIPanelBase panel,EZTransition trans) {
		UIManager.instance.FocusObject = levelNameTextField;

	}
	public void ShowWarningsWindow (string warningText) {
		labChoosePanel.Dismiss();
		fadePanel.BringIn();
		
		warningsTextMesh.text = warningText;
		warningsWindow.BringIn();
		
		quitWindow.Dismiss();
		saveWindow.Dismiss();
		infoWindow.Dismiss();
		warningClearAllWindow.Dismiss();
		quitAndSaveWindow.Dismiss();
		warningOverWriteSave.Dismiss();
		
		currentDisplayedPanel = warningsWindow;
	}
	public void ShowClearAllWarning () {
		labChoosePanel.Dismiss();
		fadePanel.BringIn();
		
		warningsWindow.Dismiss();
		quitWindow.Dismiss();
		saveWindow.Dismiss();
		infoWindow.Dismiss();
		warningClearAllWindow.BringIn();
		quitAndSaveWindow.Dismiss();
		warningOverWriteSave.Dismiss();

		currentDisplayedPanel = warningClearAllWindow;
	}
	public void ShowOverWriteWindow () {
		labChoosePanel.Dismiss();
		fadePanel.BringIn();
		
		warningsWindow.Dismiss();
		quitWindow.Dismiss();
		saveWindow.Dismiss();
		infoWindow.Dismiss();
		warningClearAllWindow.Dismiss();
		quitAndSaveWindow.Dismiss();
		// Restores the scale that the screenshot code zeroed before showing the overwrite warning.
		warningOverWriteSave.transform.localScale = Vector3.one;
		warningOverWriteSave.BringIn();

		currentDisplayedPanel = warningOverWriteSave;
	}

	
	/// <summary>
	/// Validates the level, then saves and plays it. Example: with levelName "new level",
	/// namesArray containing "new level" and lastLevelSavedName also "new level", no warning
	/// appears and the save starts at once.
	/// </summary>
	public void PresentPlayWindow () {
		if (IsLevelValid()) {
			// SaveLevelAndCaptureScreen reads the name from the text field, so the stored name is
			// copied there first.
			levelNameTextField.text = levelName;
			if (levelNameTextField.text != string.Empty) {
				// The overwrite warning appears only when another existing level already uses this
				// name, not when it is the name last saved or loaded.
				if (LevelWithNameExists(levelNameTextField.text) && lastLevelSavedName != levelNameTextField.text) {
					PresentOverwriteWarningWindow();
				} else {
					StartCoroutine(SaveLevelAndCaptureScreen(ActionToPerformAfterSave.PLAY));
				}
			} else {
				lastWarningWasAboutName = true;
				ShowWarningsWindow(S_Locals.instance.GetCurrentLanguageString("levelNameWarning"));
			}
		} else {
			// The validation message is not about the name, so OK on the warning just closes the
			// dialogs.
			lastWarningWasAboutName = false;
			//build message and put it on warning window
			string warnStr = string.Empty;
			// Joins the warnings with a trailing newline after each one.
			foreach (string s in warnings) {
				warnStr += s + "\n";
			}
			
			PresentUniversalWarningWindow(warnStr);
		}
		
	}
	public void PlayPuzzleButtonPressedFromPlayWindow () {
		
		HideAllModalWindows();
		// Loads the saved level by name together with the chosen lab number in the PLAY_EDIT mode.
		S_LevelLoader.instance().LoadCustomLevel(levelName, editorScript.LabNumber,S_LevelLoader.LoadType.PLAY_EDIT);
		
	}
	
	
	
	public void PresentInfoWindow () {
		ShowInfoWindow();
		
	}
	
	public void PresentQuitToMenuWindow () {
		// Remembered so that saving from this dialog goes back to the menu after writing.
		pendingAction = ActionToPerformAfterSave.QUIT_TO_MENU;
		ShowQuitWindow();
	}
	public void SaveButtonPressedFromQuitWindow () {
		// Saving from the quit dialog goes through the save dialog, which keeps the QUIT_TO_MENU
		// pending action.
		PresentSaveWindow();

	}
	public void OkButtonPressedFromQuitToMenuWindow () {
		HideAllModalWindows();
		// Leaves for the menu without saving.
		S_LevelLoader.instance().LoadScene("menu","levelEditor",true);

	}
	public void PresentSaveWindow () {
		// Switching to INTERACT destroys any brick in hand and stops the current build mode before
		// the dialog opens.
		SetCurrentEditorStatus(EditorStatus.INTERACT);
		levelNameTextField.Text = levelName;
		ShowSaveWindow();
	}
	public void SaveButtonPressedFromSaveWindow () {
		// Uses the same name rules as PresentPlayWindow, but afterwards runs pendingAction instead
		// of PLAY.
		if (levelNameTextField.text != string.Empty) {
			if (LevelWithNameExists(levelNameTextField.text) && lastLevelSavedName != levelNameTextField.text) {
				PresentOverwriteWarningWindow();
			} else {
				StartCoroutine(SaveLevelAndCaptureScreen(pendingAction));
			}
		} else {
			lastWarningWasAboutName = true;
			ShowWarningsWindow(S_Locals.instance.GetCurrentLanguageString("levelNameWarning"));
		}
	}
	public void TextFieldCommitDelegate (IKeyFocusable key) {
		// A commit from the name field behaves like the Save button.
		SaveButtonPressedFromSaveWindow();
	}

	public void PresentClearAllWindow () {
		ShowClearAllWarning();
	}
	public void OkButtonPressedFromClearAllWindow () {
		// The dialogs are closed before the level is cleared.
		DismissModalWindows();
		ClearAll();
	}
	
	public void PresentOverwriteWarningWindow () {
		ShowOverWriteWindow();
	}
	public void OkButtonPressedFromOverwriteWarningWindow () {
		// Saves under the clashing name, replacing the existing level, then runs pendingAction.
		StartCoroutine(SaveLevelAndCaptureScreen(pendingAction));
	}
	public void CancelPressedFromOverwriteWarningWindow () {
		// Returns to the save dialog so a different name can be entered.
		PresentSaveWindow();
	}


	public void PresentUniversalWarningWindow (string warningText) {
		ShowWarningsWindow(warningText);
	}
	public void OkButtonPressedFromUniversalWarningWindow () {
		// After a name warning the save dialog reopens so the name can be fixed; after other
		// warnings all dialogs close.
		if (lastWarningWasAboutName)
			PresentSaveWindow(); else
			DismissModalWindows();
	}
	
	public void PresentQuitGameWindow () {
		pendingAction = ActionToPerformAfterSave.QUIT_GAME;
		ShowQuitAndSaveWindow();
	}
	public void OkButtonPressedFromQuitGameWindow () {
		// Reached only once pendingAction is QUIT_GAME, so OnApplicationQuit lets this quit go
		// through.
		Application.Quit();
	}
	
	// GLOBAL

	public void CancelButtonPressedFromAnyWindow () {
		// Clearing the pending action means a later plain save just closes the dialogs instead of
		// quitting or playing.
		pendingAction = ActionToPerformAfterSave.DISMISS_ALL;
		DismissModalWindows();
	}
	
	/// <summary>
	/// Polls the keyboard every frame and does nothing unless a dialog is up. Escape cancels; on
	/// the overwrite warning it goes back to the save dialog instead. Return presses the default
	/// button of whichever dialog is shown.
	/// </summary>
	private IEnumerator ListenForInputFromModalWindows () {
		while (true) {

			if (Input.GetKeyDown(KeyCode.Escape)) {
				// Unity object truthiness: this is false when the field is null or the panel has
				// been destroyed.
				if (currentDisplayedPanel) {
					if (currentDisplayedPanel == warningOverWriteSave) {
						CancelPressedFromOverwriteWarningWindow();
					} else {
						CancelButtonPressedFromAnyWindow();
					}
				}

			} else if (Input.GetKeyDown(KeyCode.Return)) {
				if (currentDisplayedPanel) {
					if (currentDisplayedPanel == infoWindow) {
						DismissModalWindows();

					} else if (currentDisplayedPanel == quitWindow) {
						OkButtonPressedFromQuitToMenuWindow();

					} else if (currentDisplayedPanel == saveWindow) {
						SaveButtonPressedFromSaveWindow();

					} else if (currentDisplayedPanel == warningsWindow) {
						OkButtonPressedFromUniversalWarningWindow();

					} else if (currentDisplayedPanel == warningClearAllWindow) {
						OkButtonPressedFromClearAllWindow();

					} else if (currentDisplayedPanel == quitAndSaveWindow) {
						OkButtonPressedFromQuitGameWindow();
					} else if (currentDisplayedPanel == warningOverWriteSave) {
						OkButtonPressedFromOverwriteWarningWindow();
					}

				}

			}
			// Waits for WaitForFrame to finish, then polls again, so each key press is handled
			// once per frame.
			yield return StartCoroutine(WaitForFrame());
		}
	}
	/// <summary>
	/// The first quit request is cancelled and turned into the quit-and-save dialog, with
	/// pendingAction marked QUIT_GAME. A later quit, from that dialog or after saving, then passes
	/// this check and closes the game.
	/// </summary>
	public void OnApplicationQuit () {
		if (pendingAction != ActionToPerformAfterSave.QUIT_GAME) {
			pendingAction = ActionToPerformAfterSave.QUIT_GAME;
			Application.CancelQuit();
			ShowQuitAndSaveWindow();
		}

	}

	/// <summary>
	/// Exact, case-sensitive comparison against the cached names. An empty namesArray gives false.
	/// </summary>
	private bool LevelWithNameExists (string name) {
		foreach (string s in namesArray) {
			if (s.Equals(name)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The order matters. The fade is hidden for the capture, the name is read from the field after
	/// the capture, the level is written, namesArray is refreshed, and only then does the pending
	/// action run.
	/// </summary>
	private IEnumerator SaveLevelAndCaptureScreen (ActionToPerformAfterSave actionToPerform) {
		// Turning the fade panel off keeps it out of the screenshot, and it is turned back on once
		// the capture is done.
		fadePanel.gameObject.SetActive(false);

		//wait for frame so the window can dissapear before screenshot capturing begins
		yield return new WaitForEndOfFrame();


		yield return StartCoroutine(CaptureSmallScreenshot());

		fadePanel.gameObject.SetActive(true);

		levelName = levelNameTextField.text;

		// S_MouseCraftEditor is cleared, then editorScript sends its data, then the result is
		// saved under levelName. This order is what produces the saved data.
		S_MouseCraftEditor.instance.ClearAll();
		editorScript.SendDataToXml();
		// When running inside the Unity editor, the overload without the thumbnail is also called
		// before the normal save.
		if (Application.isEditor)S_MouseCraftEditor.instance.SaveLevelToMyDocuments (levelName);
        S_MouseCraftEditor.instance.SaveLevelToMyDocuments (levelName, currentCapturedImage);
		levelWasSaved = true;

		lastLevelSavedName = levelName;
		// The refreshed list now holds the saved name. lastLevelSavedName keeps a later save under
		// the same name from warning.
		namesArray = S_CustomLevelsMenu.FindCustomLevelNames();


		switch (actionToPerform) {
		case ActionToPerformAfterSave.DISMISS_ALL:
			DismissModalWindows();
			break;
		case ActionToPerformAfterSave.PLAY:
			PlayPuzzleButtonPressedFromPlayWindow();
			break;
		case ActionToPerformAfterSave.QUIT_GAME:
			Application.Quit();
			break;
		case ActionToPerformAfterSave.QUIT_TO_MENU:
			DismissModalWindows();
			S_LevelLoader.instance().LoadScene("menu","levelEditor",true);
			break;
		}
	}


	/// <summary>
	/// Builds the thumbnail. It shrinks the save and overwrite windows to zero scale, hides the
	/// dialogs, resets the cameras and waits for the frame to end. It then captures the screen to a
	/// temporary PNG, loads it back, resizes it and deletes the file, and finally restores the
	/// cameras and the cursor.
	/// </summary>
	private IEnumerator CaptureSmallScreenshot () {
		this.warningOverWriteSave.gameObject.transform.localScale = Vector3.zero;
		this.saveWindow.gameObject.transform.localScale = Vector3.zero;
		HideAllModalWindows();
		editorScript.ResetCameras();

		yield return new WaitForEndOfFrame();

		//capture screenshot
		Texture2D retVal  = new Texture2D(Screen.width,Screen.height,TextureFormat.RGB24, true);
		// LoadImageIntoTexture replaces this texture's size and contents, so the screen-sized
		// start only gives it a format and mip setting.
		retVal.filterMode = FilterMode.Point;
		retVal.wrapMode = TextureWrapMode.Clamp;


		// The temporary image goes in the level editor folder under a fixed name, which is reused
		// and deleted on every capture.
		string tmpImagePath = Path.Combine(S_Settings.Instance.GetLevelEditorPath(),"tmpImage.png");
		Application.CaptureScreenshot(tmpImagePath,-1);

		S_CursorManager.instance().ChangeCursor(S_CursorManager.CursorType.LOADING);

		// CaptureScreenshot writes the file later, so the file is checked once per frame until it
		// appears.
		while (!File.Exists(tmpImagePath)) {

			yield return new WaitForEndOfFrame();
		}

		//delay the loading of the file so there isnt a access violation when the GC has not disposed it yet
		WWW www = new WWW("file://"+tmpImagePath);
		// Waits for WWW to finish reading the local file before its pixels are loaded.
		yield return www;

		www.LoadImageIntoTexture(retVal);
		// Shrinks the capture to 550 by 350. Apply uploads the pixels that ResizeTexture set.
		retVal = ResizeTexture(retVal,550,350);
		currentCapturedImage = retVal;
		currentCapturedImage.Apply();

		
		yield return new WaitForEndOfFrame();
		//DELETE TEMP FILES
		File.Delete(tmpImagePath);
		
		// Puts the cameras back as they were before ResetCameras, once the capture is finished.
		editorScript.ReturnCamerasToPreResetState();
		S_CursorManager.instance().ChangeCursor(S_CursorManager.CursorType.NORMAL);
	}
	/// <summary>
	/// Samples the source bilinearly at normalized coordinates, so the result does not depend on
	/// the source size. Example: with newWidth 550, column 275 samples u = 275/550 = 0.5, the
	/// middle of the source. The last column samples 549/550 and never reaches 1. The caller must
	/// call Apply.
	/// </summary>
	private Texture2D ResizeTexture (Texture2D source,int newWidth,int newHeight) { // be VERY CAREFUL with the pixel's origins, may be upside down
		float  incX;
		float  incY;
		Color col = Color.black;
		Texture2D result = new Texture2D(newWidth,newHeight,TextureFormat.RGB24,true);
		float pixelScaleX = (float)newWidth;
		float pixelScaleY = (float)newHeight;
		for (int i = 0; i < newWidth; i++) {
			for (int j = 0; j < newHeight; j++) {
				incX = (i/pixelScaleX);
				incY = (j/pixelScaleY);
				col = source.GetPixelBilinear(incX, incY);
				result.SetPixel(i,j,col);
			}
		}
		
		return result;
	}
	/// <summary>
	/// Follows the same steps as CaptureSmallScreenshot without yielding. It waits in a loop for
	/// the file, reads its bytes with LoadImage, resizes the result and returns it instead of
	/// storing it.
	/// </summary>
	private Texture2D GetTextureToSave () {
		Texture2D retVal  = new Texture2D(Screen.width,Screen.height,TextureFormat.RGB24, true);
		retVal.filterMode = FilterMode.Point;
		retVal.wrapMode = TextureWrapMode.Clamp;
		
		this.warningOverWriteSave.gameObject.transform.localScale = Vector3.zero;
		this.saveWindow.gameObject.transform.localScale = Vector3.zero;
		HideAllModalWindows();
		editorScript.ResetCameras();



		string tmpImagePath = Path.Combine(S_Settings.Instance.GetLevelEditorPath(),"tmpImage.png");
		Application.CaptureScreenshot(tmpImagePath,-1);

		S_CursorManager.instance().ChangeCursor(S_CursorManager.CursorType.LOADING);

		while (!File.Exists(tmpImagePath)) {
		}

		S_CursorManager.instance().ChangeCursor(S_CursorManager.CursorType.NORMAL);
		retVal.LoadImage(File.ReadAllBytes(tmpImagePath));
		retVal = ResizeTexture(retVal,550,350);
		retVal.Apply();

		//DELETE TEMP FILES
		File.Delete(tmpImagePath);

		editorScript.ReturnCamerasToPreResetState();
		
		return retVal;
		
	}

	/// <summary>
	/// Lab numbers run from 1 to 4. The icon animation index is labNumber - 1, so lab 3 plays
	/// animation 2. The chosen button gets alpha 1 and the others 0.5, with the base color taken
	/// from lab1RadioBtn. Numbers outside 1 to 4 leave every button color as it was.
	/// </summary>
	public IEnumerator SetLabNumberToggleBtn (int labNumber) {

		//need to wait so the panel can get spawned first
		yield return new WaitForEndOfFrame();
		
		Debug.Log(labNumber);
		labBackgroundIcon.PlayAnim(labNumber-1);

		Color selectedColor = lab1RadioBtn.Color;
		selectedColor.a = 1.0f;
		
		Color deselectedColor = lab1RadioBtn.Color;
		deselectedColor.a = 0.5f;
		
		switch (labNumber) {
			case 1:
				lab1RadioBtn.SetColor(selectedColor);
				lab2RadioBtn.SetColor(deselectedColor);
				lab3RadioBtn.SetColor(deselectedColor);
				lab4RadioBtn.SetColor(deselectedColor);
				break;
			case 2:
				lab1RadioBtn.SetColor(deselectedColor);
				lab2RadioBtn.SetColor(selectedColor);
				lab3RadioBtn.SetColor(deselectedColor);
				lab4RadioBtn.SetColor(deselectedColor);
				break;
			case 3:
				lab1RadioBtn.SetColor(deselectedColor);
				lab2RadioBtn.SetColor(deselectedColor);
				lab3RadioBtn.SetColor(selectedColor);
				lab4RadioBtn.SetColor(deselectedColor);
				break;
			case 4:
				lab1RadioBtn.SetColor(deselectedColor);
				lab2RadioBtn.SetColor(deselectedColor);
				lab3RadioBtn.SetColor(deselectedColor);
				lab4RadioBtn.SetColor(selectedColor);
				break;
		}
	}

	public void LabChoosePressed () {
		// Acts as a toggle: a second press closes the panel and returns to INTERACT.
		if (currentEditorStatus == EditorStatus.CHOOSE_BG) {
			labChoosePanel.Dismiss();
			SetCurrentEditorStatus(EditorStatus.INTERACT);
			
		} else {
			labChoosePanel.BringIn();
			SetCurrentEditorStatus(EditorStatus.CHOOSE_BG);
			// The button colors are set a frame later by the coroutine, after the panel has come
			// in.
			StartCoroutine(SetLabNumberToggleBtn(editorScript.LabNumber));
		}
	}
	
	public void Lab1ButtonPressed () {
		// Each lab button stores its number (1 to 4) and plays animation number - 1. The panel is
		// dismissed after the next fixed update, and that dismissal's start delegate returns the
		// mode from CHOOSE_BG.
		editorScript.LabNumber = 1;
		labBackgroundIcon.PlayAnim(0);
		StartCoroutine(DismissLabChoosePanel());
	}
	public void Lab2ButtonPressed () {
		editorScript.LabNumber = 2;
		labBackgroundIcon.PlayAnim(1);
		StartCoroutine(DismissLabChoosePanel());
	}
	public void Lab3ButtonPressed () {
		editorScript.LabNumber = 3;
		labBackgroundIcon.PlayAnim(2);
		StartCoroutine(DismissLabChoosePanel());
	}
	public void Lab4ButtonPressed () {
		editorScript.LabNumber = 4;
		labBackgroundIcon.PlayAnim(3);
		StartCoroutine(DismissLabChoosePanel());
	}

	private IEnumerator DismissLabChoosePanel () {
		//need to wait so the panel can get spawned first
		yield return new WaitForFixedUpdate();
		
		labChoosePanel.Dismiss();
	}




	// these are all methods that get called when buttons are pressed
	public void BrickAButtonPressed () {
		// The seven shape buttons pass indices 0 to 6 to BrickButtonPressed.
		BrickButtonPressed(0);
	}
	public void BrickBButtonPressed () {
		BrickButtonPressed(1);
	}
	public void BrickCButtonPressed () {
		BrickButtonPressed(2);
	}
	public void BrickDButtonPressed () {
		BrickButtonPressed(3);
	}
	public void BrickEButtonPressed () {
		BrickButtonPressed(4);
	}
	public void BrickFButtonPressed () {
		BrickButtonPressed(5);
	}
	public void BrickGButtonPressed () {
		BrickButtonPressed(6);
	}


	
	/// <summary>
	/// Ignored while a brick is held. Example: pressing shape 2 opens the type menu under
	/// brickButtons[2] and stores 2. Pressing 2 again hides the menu, which resets the stored index
	/// to the sentinel.
	/// </summary>
	private void BrickButtonPressed (int brickShapeDesiredIndex) {
		if (!editorScript.BrickInHand) {
		
			if (lastBrickShapeIndex != brickShapeDesiredIndex) {
				// Hiding first re-enables the previous parent button before the menu moves to
				// another one.
				HideContextTypeMenu();
				S_GUI_SpriteElement buttonParent = brickButtons[brickShapeDesiredIndex];
				lastBrickShapeIndex = brickShapeDesiredIndex;
				brickShapeIndex = brickShapeDesiredIndex;
				ShowContextTypeMenu(buttonParent);
			} else {
				HideContextTypeMenu();
			}

		}
	}
	

	
	
	/// <summary>
	/// Moves the type menu under the pressed button, places it with its anchor and sets its local z
	/// to -1. The button's UIButton is disabled while the menu is open, and HideContextTypeMenu
	/// enables it again.
	/// </summary>
	private void ShowContextTypeMenu (S_GUI_SpriteElement brickButtonParent) {
		
		//have to set to interact, here, because CheckIfIndexEmpty() will return false every time
		//while the type context menu is shown
		SetCurrentEditorStatus(EditorStatus.INTERACT);
		
		Vector2 pos = Vector2.zero;
		pos.x = 0;
		pos.y = contextTypeMenu.yPosition;
		
		contextTypeMenu.transform.parent = brickButtonParent.transform;
		
		//this is there to make sure that it gets the correct anchor point
		contextTypeMenu.parentSprite = brickButtonParent.sprite;
		
		
		contextTypeMenu.ResetPosition(pos.x,pos.y);
		contextTypeMenu.gameObject.SetActive(true);
		Vector3 loc = contextTypeMenu.transform.localPosition;
		loc.z = -1;
		contextTypeMenu.transform.localPosition = loc;

		if (contextTypeMenu.transform.parent) {
			
			UIButton pressable = contextTypeMenu.transform.parent.GetComponent<UIButton>();
			
			if (pressable) {
				pressable.controlIsEnabled = false;
			}
			
		}
	}
	public Transform GetContextTypeMenuParent () {
		return contextTypeMenu.transform.parent;
	}
	/// <summary>
	/// Can be called when the menu has no parent: it re-enables any parent button, deactivates and
	/// detaches the menu, resets the sentinel and closes the lab panel.
	/// </summary>
	public void HideContextTypeMenu () {
		if (contextTypeMenu.transform.parent) {

			UIButton pressable = contextTypeMenu.transform.parent.GetComponent<UIButton>();

			if (pressable) {
				pressable.controlIsEnabled = true;
			}
		
		}
		contextTypeMenu.gameObject.SetActive(false);
		lastBrickShapeIndex = 666;
		
		contextTypeMenu.transform.parent = null;
		labChoosePanel.Dismiss();
	}
	
	private void TypeSelected (int brickTypeDesiredIndex) {
		// The type handlers pass 0 to 6, and the chosen type is spawned right away with the
		// current shape.
		brickTypeIndex = brickTypeDesiredIndex;
		
		
		ActionSpawn();
	}




	
	public void ActionSpawn () {
		// INSERT_BRICKS makes editorScript create a brick in hand from brickShapeIndex and
		// brickTypeIndex. If the mode is already INSERT_BRICKS, the call switches to INTERACT
		// instead.
		SetCurrentEditorStatus(EditorStatus.INSERT_BRICKS);
		HideContextTypeMenu();
	}
	public void ActionAddToPuzzle () {
		SetCurrentEditorStatus(EditorStatus.INTERACT);
		// Adding a shape and type pair already in the list raises its quantity. Example: adding
		// shape 2 Jelly twice leaves one entry with quantity 2.
		if (!CheckIfBrickAdded(brickShapeIndex,(S_Brick.BrickType)brickTypeIndex)) { //brick not in puzzle already
			PUZZLEBRICK_INFO info = new PUZZLEBRICK_INFO(brickShapeIndex, (S_Brick.BrickType)brickTypeIndex, 1);
			bricksPuzzle.Add(info);
			S_MouseCraftEditor.instance.SetPuzzleBrick(info.shape,(int)info.type,info.quantity);
			
			ResetPuzzleBricksList();
		} else { //if this brick type&shape are already in puzzle
			int index = GetPuzzleBrickIndex(brickShapeIndex,(S_Brick.BrickType)brickTypeIndex);
			// The entry is read, changed and stored back at the same index, then sent to
			// S_MouseCraftEditor with its new quantity.
			PUZZLEBRICK_INFO brickInfo = bricksPuzzle[index];
			brickInfo.quantity++;
			bricksPuzzle[index] = brickInfo;

			S_MouseCraftEditor.instance.SetPuzzleBrick(brickInfo.shape,(int)brickInfo.type,brickInfo.quantity);
			
			ResetPuzzleBricksList();
		}
	}
	
	public void ResetPuzzleBricksList(bool brickRemoved = false) {
		
		// The list is rebuilt in a coroutine so the slots are filled a frame later.
		StartCoroutine(ResetPuzzleBricksCoroutine(brickRemoved));
		
		
	}
	/// <summary>
	/// Waits a frame, hides every slot when an entry was removed, then fills slots from the anchor.
	/// Example: with 7 entries, 5 slots and anchor 2, slots 0 to 4 show entries 2 to 6. The counter
	/// keeps running past the last slot but fills nothing more.
	/// </summary>
	private IEnumerator ResetPuzzleBricksCoroutine(bool brickRemoved = false) {
		
		//wait 1 frame AFTER UI is on, sometimes shows on layer 0, but when it shows, it
		//apparently already has the correct parent
		yield return StartCoroutine(WaitForFrame());
		
		if (brickRemoved) {
			// Hiding every slot first clears slots that no longer have an entry once the list is
			// shorter.
			for (int i =0; i<listItems.Length; i++) {
				listItems[i].HideAll();
			}
		}
		
		
		int absoluteCount = 0;//"infinity" tracking
		for (int i=currentPuzzleBricksAnchor; i<bricksPuzzle.Count; i++) {
			if (absoluteCount < listItems.Length) {
				listItems[absoluteCount].Init(bricksPuzzle[i]);
			}
			absoluteCount++;
		}
	}
	
	public void SetCurrentListItemToChangeQuantity (S_PuzzleBrickListItem puzzleListItem) {
		currentListItemToChangeQuantity = puzzleListItem;

		// Only the selected slot keeps its plus and minus menu open.
		foreach (S_PuzzleBrickListItem brickItem in listItems) {
			if (brickItem != currentListItemToChangeQuantity) {

				brickItem.HidePlusMinusMenu();
			}
		}

	}
	/// <summary>
	/// Turns the selected slot into a puzzle index: slot position plus anchor, so slot 3 at anchor
	/// 2 gives 5. If the selected item is not among the slots, slot 0 is used.
	/// </summary>
	private int GetIndexOfPuzzleBrickFromCurrentPuzzleListItem () {
		int tmp  = 0;
		for (int i = 0; i < listItems.Length; i++) {
			if (listItems[i] == currentListItemToChangeQuantity) {
				tmp = i;
			}
		}
		tmp+=currentPuzzleBricksAnchor;
		return tmp;
	}
	public void CurrentPuzzleListItemPlus (){
		int index = GetIndexOfPuzzleBrickFromCurrentPuzzleListItem();
		PUZZLEBRICK_INFO brickInfo = bricksPuzzle[index];
		
		// Quantities stop at 99 here. Both bricksPuzzle and S_MouseCraftEditor are updated, and
		// the slot label is refreshed.
		if (brickInfo.quantity < 99) {
			brickInfo.quantity++;
			bricksPuzzle[index] = brickInfo;
			S_MouseCraftEditor.instance.SetPuzzleBrick(brickInfo.shape,(int)brickInfo.type,brickInfo.quantity);
			
			currentListItemToChangeQuantity.RefreshLabel(brickInfo);
		}
	}
	public void CurrentPuzzleListItemMinus (){
		int index = GetIndexOfPuzzleBrickFromCurrentPuzzleListItem();
		PUZZLEBRICK_INFO brickInfo = bricksPuzzle[index];
		
		brickInfo.quantity--;
		// At zero the entry leaves both bricksPuzzle and S_MouseCraftEditor, and the list is
		// rebuilt with all slots hidden first.
		if (brickInfo.quantity == 0) {
			bricksPuzzle.RemoveAt(index);
			S_MouseCraftEditor.instance.RemovePuzzleBrick(brickInfo.shape,(int)brickInfo.type);
			
			ResetPuzzleBricksList(true);
		} else {
			bricksPuzzle[index] = brickInfo;
			S_MouseCraftEditor.instance.SetPuzzleBrick(brickInfo.shape,(int)brickInfo.type,brickInfo.quantity);

			currentListItemToChangeQuantity.RefreshLabel(brickInfo);
		}
	}
	public void PuzzleLeftButtonPressed () {
		// Scrolls one entry at a time and stops at the first entry.
		if (currentPuzzleBricksAnchor  > 0) {
			currentPuzzleBricksAnchor--;
			ResetPuzzleBricksList();
		}
	}
	public void PuzzleRightButtonPressed () {
		// Scrolls right only while entries remain past the last slot. With 7 entries and 5 slots
		// the anchor can reach 2.
		if ((currentPuzzleBricksAnchor+listItems.Length) < bricksPuzzle.Count) {
			currentPuzzleBricksAnchor++;
			ResetPuzzleBricksList();
		}
	}
	public void NormalBrickTypeSelected () {
		TypeSelected(0);
	}
	public void JellyBrickTypeSelected () {
		TypeSelected(1);
	}
	public void CrumblingBrickTypeSelected () {
		TypeSelected(2);
	}
	public void ExplodingBrickTypeSelected () {
		TypeSelected(3);
	}
	public void VoltageBrickTypeSelected () {
		TypeSelected(4);
	}
	public void MovingBrickTypeSelected () {
		TypeSelected(5);
	}
	public void IndestructibleBrickTypeSelected () {
		TypeSelected(6);
	}
	public void WaterIconPressed () {
		// Each build or insert icon picks its mode. Pressing the icon of the active mode returns
		// to INTERACT through SetCurrentEditorStatus.
		SetCurrentEditorStatus(EditorStatus.BUILD_WATER);
	}
	public void AcidIconPressed () {
		SetCurrentEditorStatus(EditorStatus.BUILD_ACID);
	}
	public void StaticIconPressed () {
		SetCurrentEditorStatus(EditorStatus.BUILD_STATIC);
	}
	public void DestroyIconPressed () {
		SetCurrentEditorStatus(EditorStatus.INSERT_DESTROYS);
	}
	public void StarIconPressed () {
		SetCurrentEditorStatus(EditorStatus.INSERT_STAR);
	}
	public void RatIconPressed () {
		SetCurrentEditorStatus(EditorStatus.INSERT_RAT);
	}
	public void ClearAll () {
		// Goes to INTERACT, removes the cheese and reel, empties the puzzle list, sets the arcade
		// flags to normal only, refreshes the toggles, and clears the manager's grid last.
		SetCurrentEditorStatus(EditorStatus.INTERACT);
		if (editorScript.cheeseEditorScript) {
		editorScript.cheeseEditorScript.Remove();
		}
		if (editorScript.reelEditorScript) {
			editorScript.reelEditorScript.Remove();
		}
		
		bricksPuzzle.Clear();
		
		
		ResetPuzzleBricksList(true);
		
		// After this loop brickTypesArcade is {true, false, false, false, false}.
		for (int i =0;i<brickTypesArcade.Length;i++) {
			if (i==0) {
				brickTypesArcade[i] = true;
			} else {
				brickTypesArcade[i] = false;;
			}
		}
		InitToggles();
		
		editorScript.ClearAll();
	}
	public void PlusPressedDestroyTimes () {
		
		// The destroy count is kept on the manager and ranges from 0 to 99. The plus button hides
		// at 99, the minus button at 0, and either press re-enables the opposite button.
		int destroyTimes = S_Brick_ManagerEditor.instance().currentDestroyTimes;
		if (destroyTimes < 99) {
			destroyTimes++;
			
			S_Brick_ManagerEditor.instance().currentDestroyTimes = destroyTimes;
			destroyNumberLabel.text = destroyTimes + string.Empty;

			if (destroyTimes == 99) {
				increaseDestroyQuantityButton.SetActive(false);
			}

			decreaseDestroyQuantityButton.SetActive(true);
		}
		SetCurrentEditorStatus(EditorStatus.INTERACT);
	}
	
	public void MinusPressedDestroyTimes () {
		int destroyTimes = S_Brick_ManagerEditor.instance().currentDestroyTimes;
		if (destroyTimes > 0) {
			destroyTimes--;
			
			S_Brick_ManagerEditor.instance().currentDestroyTimes = destroyTimes;
			destroyNumberLabel.text = destroyTimes+string.Empty;
			
			if (destroyTimes == 0) {
				decreaseDestroyQuantityButton.SetActive(false);
			}

			increaseDestroyQuantityButton.SetActive(true);
		}
		SetCurrentEditorStatus(EditorStatus.INTERACT);
	}
	
	public void PlusPressedLevelSize () {
		
		// The width ranges from 15 to 99. Example: pressing plus at 98 gives 99 and hides the plus
		// button, and minus is shown again.
		if (arrayWidthHolder < 99) {
			arrayWidthHolder++;
			// The manager's running coroutines are stopped before Init rebuilds it at the new
			// width.
			S_Brick_ManagerEditor.instance().StopAllCoroutines();
			S_Brick_ManagerEditor.instance().Init(arrayWidthHolder);
			if (arrayWidthHolder == 99) {
				increaseLevelSizeButton.SetActive(false);
			}


			decreaseLevelSizeButton.SetActive(true);
		}
		SetCurrentEditorStatus(EditorStatus.INTERACT);
	}
	
	public void MinusPressedLevelSize () {
		if (arrayWidthHolder > 15) {
			arrayWidthHolder--;
			S_Brick_ManagerEditor.instance().StopAllCoroutines();
			S_Brick_ManagerEditor.instance().Init(arrayWidthHolder);
			if (arrayWidthHolder == 15) {
				decreaseLevelSizeButton.SetActive(false);
			}

			increaseLevelSizeButton.SetActive(true);
		}
		SetCurrentEditorStatus(EditorStatus.INTERACT);
	}
	

	public void SpawnCheeseAndSnap () {
		// A dragged movable object is destroyed and the ghost reset to NORMAL before the cheese is
		// placed at the cell under the mouse.
		if(currentMovableObject) {
			Destroy(currentMovableObject.gameObject);
			tileGhostScript.SetGhostType(S_TileGhost.GhostType.NORMAL);
		}
		editorScript.InstantiateCheese(currentMouseIndex,false);
	}

	public void SpawnReelAndSnap () {
		// Same as SpawnCheeseAndSnap, but places the reel.
		if(currentMovableObject){
			Destroy(currentMovableObject.gameObject);
			tileGhostScript.SetGhostType(S_TileGhost.GhostType.NORMAL);
		}
		editorScript.InstantiateReel(currentMouseIndex,false);
	}

	//TOGGLE BUTTONS
	private void InitNormalToggle () {
		// Toggle state 0 stands for an enabled flag and 1 for a disabled one. The four Init
		// methods below follow the same mapping for their own index.
		if (brickTypesArcade[0]) {
			normalToggle.SetToggleState(0);
		} else {
			normalToggle.SetToggleState(1);
		}
	}
	private void NormalToggle () {
		ToggleArcadeTypeWithIndex(0);
	}

	private void InitJellyToggle () {
		if (brickTypesArcade[1]) {
			jellyToggle.SetToggleState(0);
		} else {
			jellyToggle.SetToggleState(1);
		}
	}
	private void JellyToggle () {
		ToggleArcadeTypeWithIndex(1);
	}
	
	private void InitCrumblingToggle () {
		if (brickTypesArcade[2]) {
			crumblingToggle.SetToggleState(0);
		} else {
			crumblingToggle.SetToggleState(1);
		}
	}
	private void CrumblingToggle () {
		ToggleArcadeTypeWithIndex(2);
	}

	private void InitExplosiveToggle () {
		if (brickTypesArcade[3]) {
			explosiveToggle.SetToggleState(0);
		} else {
			explosiveToggle.SetToggleState(1);
		}
	}
	private void ExplosiveToggle () {
		ToggleArcadeTypeWithIndex(3);
	}

	private void InitVoltageToggle () {
		if (brickTypesArcade[4]) {
			voltageToggle.SetToggleState(0);
		} else {
			voltageToggle.SetToggleState(1);
		}
	}
	private void VoltageToggle () {
		ToggleArcadeTypeWithIndex(4);
	}
	
	
	private void ToggleArcadeTypeWithIndex (int typeIndex) {
		// Flips the flag and mirrors the new value to S_MouseCraftEditor by adding or removing
		// that type index.
		brickTypesArcade[typeIndex] = !brickTypesArcade[typeIndex];
		if (brickTypesArcade[typeIndex]) {
			S_MouseCraftEditor.instance.AddArcadeBrickType(typeIndex);
		} else {
			S_MouseCraftEditor.instance.RemoveArcadeBrickType(typeIndex);
		}
	}
	
	/// <summary>
	/// Syncs the toggle buttons and the destroy count label from the stored values.
	/// SetArcadeBrickTypes is what pushes the flags to S_MouseCraftEditor.
	/// </summary>
	public void InitToggles () {
		InitNormalToggle();
		InitJellyToggle();
		InitCrumblingToggle();
		InitExplosiveToggle();
		InitVoltageToggle();
		destroyNumberLabel.text = S_Brick_ManagerEditor.instance().currentDestroyTimes+string.Empty;
	}
	
	
	
	public void ShowArcadePanel (bool show) {
		if (show) {
			arcadeTypesPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
		} else {
			arcadeTypesPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
		}
	}
	
	public void ShowPuzzlePanel (bool show) {
		if (show) {
			puzzleBricksPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
			
			destroyCounterPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
			
			// Reopening the puzzle panel rebuilds the list with all slots cleared first.
			ResetPuzzleBricksList(true);
		} else {
			puzzleBricksPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);

			destroyCounterPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
			
		}
	}
	

	
	public void TogglePanels () {
		// Swaps to whichever of the arcade and puzzle panels is not showing. Both branches call
		// ShowDestroys with 0.2.
		if (puzzleBricksPanel.IsShowing) {
			ShowArcadePanel(true);
			ShowPuzzlePanel(false);
			
			editorScript.ShowDestroys(0.2f);
		} else   {
			ShowPuzzlePanel(true);
			ShowArcadePanel(false);
			
			editorScript.ShowDestroys(0.2f);
		}
	}
	

	
	/// <summary>
	/// Creates the ghost once, then each frame projects the mouse into the world through
	/// cameraLayer2, stores the grid cell and snaps the ghost to it. The right button removes what
	/// is under the cursor unless a brick is held. Pressing removes once, dragging removes once per
	/// new cell, and releasing refills liquid and rebuilds the liquid meshes.
	/// </summary>
	private IEnumerator MouseGhostUpdate () {
		Vector2 lastMouseIndex = Vector2.zero;
		tileGhostTransform = (Instantiate(tileGhostPrefab) as GameObject).transform;
		tileGhostScript = tileGhostTransform.GetComponent<S_TileGhost>();
		
		while (true) {
			
			Vector3 mousePos = Input.mousePosition;
			// The z value sets the depth ScreenToWorldPoint projects the mouse to, here the air
			// plane.
			mousePos.z = S_GlobalVariables.instance().airZ;
			mousePos = editorScript.cameraLayer2.ScreenToWorldPoint(mousePos);
			currentMouseIndex = editorScript.CalculateIndex(mousePos);
			tileGhostTransform.position = editorScript.CalculateBrickPosition(currentMouseIndex,tileGhostTransform);

			
			if (Input.GetMouseButtonDown(1)) {
				if (!editorScript.BrickInHand) {

						
					
					// A right click on an empty cell also leaves the current build mode for
					// INTERACT.
					if (CheckIfIndexEmpty(currentMouseIndex)) {
						SetCurrentEditorStatus(EditorStatus.INTERACT);
					}
					
					
					editorScript.RemoveFromArray(mousePos);
					editorScript.CombineStaticElements();
				}
				
				
			} else if (Input.GetMouseButton(1)) {
				
				// Removal during a drag runs only on entering a new cell, so holding still does
				// not remove the same cell again.
				if (!editorScript.CompareIndex(lastMouseIndex,currentMouseIndex)) {
					
					if (!editorScript.BrickInHand) {
						editorScript.RemoveFromArray(mousePos);
						editorScript.CombineStaticElements();
						
						lastMouseIndex = currentMouseIndex;
					}
					
				}
			} else if (Input.GetMouseButtonUp(1)) {
				
				editorScript.RefillWithLiquid();
				editorScript.SetLiquidMeshes();
				
				// Resetting lastMouseIndex makes the check below see a change and recolor the
				// ghost in this same frame.
				lastMouseIndex = new Vector2(-666,-666);
				
				ControlGhostColor();
			}
			// The ghost is re-evaluated only when the cell changes or after a release, not every
			// frame.
			if (!editorScript.CompareIndex(lastMouseIndex,currentMouseIndex)) {
				ControlGhostColor();
				lastMouseIndex = currentMouseIndex;
			}
			
			yield return StartCoroutine(WaitForFrame());
		}
	}
	
	/// <summary>
	/// Hides the ghost off the grid. Otherwise it shows the ghost and enables or disables its input
	/// for the current mode, and CanInteract reads that input flag. Modes without a case, such as
	/// INSERT_BRICKS, keep their previous input state.
	/// </summary>
	private void ControlGhostColor () {
		
		if (!tileGhostScript) return;
		
		if (editorScript.CheckIfIndexOutOfBounds(currentMouseIndex)) {
			//hide ghost here
			tileGhostScript.Hide(true);
			return;
		} else {
			tileGhostScript.Hide(false);
		}
		
		
		
		switch (currentEditorStatus) {
		case EditorStatus.BUILD_STATIC:
			// Static blocks are refused on any cell of the reel or cheese footprint.
			if (IsIndexIntersectingReelOrCheese(currentMouseIndex)) {
				tileGhostScript.DisableInput();
			} else {
				tileGhostScript.EnableInput();
			}
			break;
		case EditorStatus.BUILD_WATER:
		case EditorStatus.BUILD_ACID:
		case EditorStatus.INSERT_STAR:
		case EditorStatus.INSERT_RAT:
		case EditorStatus.INSERT_DESTROYS:
			// Liquid, star, rat and destroy placement is refused only on cells holding a static
			// element.
			S_ArrayElement element = editorScript.GetArrayIndex(currentMouseIndex);
			if (element) {
				if (element.elementType == S_ArrayElement.Type.STATIC_ELEMENT) {
					tileGhostScript.DisableInput();
				} else {
					tileGhostScript.EnableInput();
				}
				
			} else {
				tileGhostScript.EnableInput();
			}
			break;
		case EditorStatus.INTERACT:
			
			// With nothing held the ghost is shown and usable. While a brick is in hand the ghost
			// is hidden.
			if (editorScript.BrickInHand == null) {
				tileGhostScript.Hide(false);
				tileGhostScript.EnableInput();
			} else {
				tileGhostScript.Hide(true);
			}
			break;
		case EditorStatus.MOVE:
			
			if (currentMovableObject) {
				
				// A movable object outside the bounds always disables input. Inside, cheese is
				// refused on occupied cells, reel is refused on occupied cells, and either is
				// refused where cheese and reel overlap.
				if (!currentMovableObject.CheckIfOutOfBounds()) {
					tileGhostScript.EnableInput();
					
					switch (currentMovableObject.type) {
					case S_MovableObject.ObjectType.CHEESE:
						
						if (IsCheeseObstructed()) {
							tileGhostScript.DisableInput();
						}  else if (IsCheeseIntersectingReel()) {
							tileGhostScript.DisableInput();
						} else {
							tileGhostScript.EnableInput();
						}
						
						
						break;
					case S_MovableObject.ObjectType.REEL:
						
						if (IsReelObstructed()) {
							tileGhostScript.DisableInput();
						} else if (IsCheeseIntersectingReel()) {
							tileGhostScript.DisableInput();
						} else {
							tileGhostScript.EnableInput();
						}
						break;
					}
				} else {
					tileGhostScript.DisableInput();
				}
				
				
			}
			break;
			
		}
		
	}
	/// <summary>
	/// Compares the stored positions, not the mouse. Cheese covers its cell and the one to the
	/// right. The reel covers three columns centred on its cell, over its row and the row above.
	/// Example: cheese (4,3) covers (5,3), reel (6,2) covers x 5 to 7, y 2 to 3, so the result is
	/// true.
	/// </summary>
	public bool IsCheeseIntersectingReel () {
		Vector2[] cheeseIndex = new Vector2[2];
		cheeseIndex[0] = editorScript.currentCheesePosition; 
		cheeseIndex[1] = cheeseIndex[0] + Vector2.right; 
		
		Vector2[] reelIndex = new Vector2[6];
		reelIndex[0] = editorScript.currentReelPosition; 
		reelIndex[1] = reelIndex[0] + Vector2.right; 
		reelIndex[2] = reelIndex[0] - Vector2.right; 
		reelIndex[3] = reelIndex[0] + Vector2.up; 
		reelIndex[4] = reelIndex[3] + Vector2.right; 
		reelIndex[5] = reelIndex[3] - Vector2.right; 
		
		foreach (Vector2 cIndex in cheeseIndex) {
			foreach (Vector2 rIndex in reelIndex) {
				if (editorScript.CompareIndex(cIndex,rIndex))
					return true;
			}
		}
		
		
		
		return false;
	}
	
	
	/// <summary>
	/// Cheese is obstructed when either of its two cells under the mouse holds an array element.
	/// Unity object truthiness treats a missing element as false.
	/// </summary>
	public bool IsCheeseObstructed () {
		S_ArrayElement arrayElement1 = editorScript.GetArrayIndex(currentMouseIndex);
		S_ArrayElement arrayElement2 = editorScript.GetArrayIndex(currentMouseIndex+Vector2.right);
		
		return (arrayElement1) || (arrayElement2);
	}
	
	/// <summary>
	/// Checks the same six-cell reel footprint as above, centred on the mouse cell.
	/// </summary>
	public bool IsReelObstructed () {
		S_ArrayElement arrayElement0 = editorScript.GetArrayIndex(currentMouseIndex);
		S_ArrayElement arrayElement1 = editorScript.GetArrayIndex(currentMouseIndex+Vector2.right);
		S_ArrayElement arrayElement2 = editorScript.GetArrayIndex(currentMouseIndex-Vector2.right);
		
		S_ArrayElement arrayElement3 = editorScript.GetArrayIndex(currentMouseIndex+Vector2.up);
		S_ArrayElement arrayElement4 = editorScript.GetArrayIndex(currentMouseIndex+Vector2.up+Vector2.right);
		S_ArrayElement arrayElement5 = editorScript.GetArrayIndex(currentMouseIndex+Vector2.up-Vector2.right);
		return (arrayElement0) || (arrayElement1) || (arrayElement2) || (arrayElement3) || (arrayElement4) || (arrayElement5);
	}
	
	public bool IsIndexIntersectingReelOrCheese (Vector2 arrayIndex) {
		// Eight cells: the six reel cells followed by the two cheese cells.
		Vector2[] mIndex = new Vector2[8];
		mIndex[0] = editorScript.currentReelPosition;
		mIndex[1] = mIndex[0] + Vector2.right;
		mIndex[2] = mIndex[0] - Vector2.right;
		mIndex[3] = mIndex[0] + Vector2.up;
		mIndex[4] = mIndex[3] + Vector2.right;
		mIndex[5] = mIndex[3] - Vector2.right;
		mIndex[6] = editorScript.currentCheesePosition;
		mIndex[7] = mIndex[6] + Vector2.right;
		
		foreach (Vector2 possibleIndex in mIndex) {
			
			if (editorScript.CompareIndex(arrayIndex,possibleIndex))
				return true;

		}
		
		return false;
	}
	
	/// <summary>
	/// An out-of-bounds cell counts as not empty. Otherwise any liquid, star or destroy on the
	/// cell, or a false from CheckIfIndexFree, makes it not empty.
	/// </summary>
	public bool CheckIfIndexEmpty (Vector2 arrayIndex) {
		bool retVal = true;
		
		if (editorScript.CheckIfIndexOutOfBounds(arrayIndex)) {
			
			return false;
		}
		
		// The float index is cast to int, truncating. The bounds check above keeps this access
		// inside the array.
		if (editorScript.liquidElements[(int)arrayIndex.x,(int)arrayIndex.y] != null) {
			retVal = false;
		}
		
		if (editorScript.GetStarFromIndex(arrayIndex) != null) {
			retVal = false;
			
		}
		
		if (editorScript.GetDestroyFromIndex(arrayIndex) != null) {
			retVal = false;
			
		}
		
		if (!editorScript.CheckIfIndexFree(arrayIndex)) {
			retVal = false;
		}
		
		return retVal;
	}
	
	/// <summary>
	/// The first instance becomes the singleton. Awake also creates the puzzle list, caches the
	/// existing level names from the loader, applies the button mapping and shows the normal
	/// cursor.
	/// </summary>
	private void Awake () {
		
		if (Instance == null) {
			Instance = this;
		} else
			Destroy (this.gameObject);
		
		bricksPuzzle = new List<PUZZLEBRICK_INFO>();
		namesArray = S_LevelLoader.instance().currentCustomLevelsNames;
		levelEditorButtonMapping.SetThisButtonMapping();
		S_CursorManager.instance().ChangeCursor(S_CursorManager.CursorType.NORMAL);
			S_CursorManager.instance().ShowCursor();
	}
	
	private void Start () {
		HideAllModalWindows();
		HideContextTypeMenu();
		// Must come before SetCurrentEditorStatus, whose INTERACT branch reads editorScript.
		editorScript = S_Brick_ManagerEditor.instance();
		
		// The field starts as BUILD_WATER, the first enum member, so this call really switches to
		// INTERACT and syncs the cursor and buttons.
		SetCurrentEditorStatus(EditorStatus.INTERACT);
		
		
		arrayWidthHolder = S_Brick_ManagerEditor.instance().GetArrayWidth();
		
		
		
		StartCoroutine(MouseGhostUpdate());
		StartCoroutine(ListenForInputFromModalWindows());
		
		// A level loaded without a name becomes "new level". The loaded name counts as already
		// saved, so saving under it again skips the overwrite warning.
		levelName = S_LevelLoader.instance().currentLevelName;
		if (levelName.Equals(string.Empty)) {
			levelName = "new level";
		}
		
		lastLevelSavedName = levelName;
		

		// The lower limits are hidden at startup the same way the plus and minus handlers hide
		// them.
		if (arrayWidthHolder == 15) {
			decreaseLevelSizeButton.SetActive(false);
		}

		if (S_Brick_ManagerEditor.instance().currentDestroyTimes == 0) {
			decreaseDestroyQuantityButton.SetActive(false);
		}


		// Hooks the start of the lab panel's DismissForward transition, so closing the panel
		// leaves CHOOSE_BG.
		EZTransition transOUT = labChoosePanel.GetTransition(UIPanelManager.SHOW_MODE.DismissForward);
		transOUT.AddTransitionStartDelegate(LabChoosePanelDismissed);

	}

	/// <summary>
	/// Rebuilds the puzzle list, with slots cleared, each time the puzzle panel's BringInForward
	/// transition ends.
	/// </summary>
	private void TransitionFinishedDelegate (EZTransition transition) {
		//have to reset this after world is moved to level design setting
		//in S_CameraAnimator.instance.ToDesign()
		ResetPuzzleBricksList(true);
	}

	private void LabChoosePanelDismissed (EZTransition trans) {
		// Only CHOOSE_BG is left. Other modes are not changed when the panel closes.
		if (currentEditorStatus == EditorStatus.CHOOSE_BG)
			SetCurrentEditorStatus(EditorStatus.INTERACT);
	}

	public void InitPuzzleList () {

		// Hooks the end of the puzzle panel's BringInForward transition to
		// TransitionFinishedDelegate.
		EZTransition trans = puzzleBricksPanel.GetTransition(UIPanelManager.SHOW_MODE.BringInForward);
		trans.AddTransitionEndDelegate(TransitionFinishedDelegate);
	}
	
	/// <summary>
	/// Turns on the button for the given mode and turns off the rest; the star mode lights
	/// animaButton. MOVE lights the cheese or reel button to match currentMovableObject and leaves
	/// both unchanged when there is none. Modes without a case, such as DESTROY_MODE, leave every
	/// button as it was.
	/// </summary>
	public void ToggleStateButton (EditorStatus status) {
		switch (status) {
			
		case EditorStatus.BUILD_ACID:
			staticButton.SetToggleState("Off");
			acidButton.SetToggleState("On");
			waterButton.SetToggleState("Off");
			animaButton.SetToggleState("Off");
			cheeseButton.SetToggleState("Off");
			reelButton.SetToggleState("Off");
			ratButton.SetToggleState("Off");
			destroyButton.SetToggleState("Off");
			backgroundButton.SetToggleState("Off");
			break;
			
		case EditorStatus.BUILD_STATIC:
			staticButton.SetToggleState("On");
			acidButton.SetToggleState("Off");
			waterButton.SetToggleState("Off");
			animaButton.SetToggleState("Off");
			cheeseButton.SetToggleState("Off");
			reelButton.SetToggleState("Off");
			ratButton.SetToggleState("Off");
			destroyButton.SetToggleState("Off");
			backgroundButton.SetToggleState("Off");
			break;
			
		case EditorStatus.BUILD_WATER:
			staticButton.SetToggleState("Off");
			acidButton.SetToggleState("Off");
			waterButton.SetToggleState("On");
			animaButton.SetToggleState("Off");
			cheeseButton.SetToggleState("Off");
			reelButton.SetToggleState("Off");
			ratButton.SetToggleState("Off");
			destroyButton.SetToggleState("Off");
			backgroundButton.SetToggleState("Off");
			break;
		case EditorStatus.INSERT_STAR:
			staticButton.SetToggleState("Off");
			acidButton.SetToggleState("Off");
			waterButton.SetToggleState("Off");
			animaButton.SetToggleState("On");
			cheeseButton.SetToggleState("Off");
			reelButton.SetToggleState("Off");
			ratButton.SetToggleState("Off");
			destroyButton.SetToggleState("Off");
			backgroundButton.SetToggleState("Off");
			break;
		case EditorStatus.INSERT_DESTROYS:
			staticButton.SetToggleState("Off");
			acidButton.SetToggleState("Off");
			waterButton.SetToggleState("Off");
			animaButton.SetToggleState("Off");
			cheeseButton.SetToggleState("Off");
			reelButton.SetToggleState("Off");
			ratButton.SetToggleState("Off");
			destroyButton.SetToggleState("On");
			backgroundButton.SetToggleState("Off");
			break;
		case EditorStatus.INSERT_RAT:
			staticButton.SetToggleState("Off");
			acidButton.SetToggleState("Off");
			waterButton.SetToggleState("Off");
			animaButton.SetToggleState("Off");
			cheeseButton.SetToggleState("Off");
			reelButton.SetToggleState("Off");
			ratButton.SetToggleState("On");
			destroyButton.SetToggleState("Off");
			backgroundButton.SetToggleState("Off");
			break;
		case EditorStatus.CHOOSE_BG:
			staticButton.SetToggleState("Off");
			acidButton.SetToggleState("Off");
			waterButton.SetToggleState("Off");
			animaButton.SetToggleState("Off");
			cheeseButton.SetToggleState("Off");
			reelButton.SetToggleState("Off");
			ratButton.SetToggleState("Off");
			destroyButton.SetToggleState("Off");
			backgroundButton.SetToggleState("On");
			break;
		case EditorStatus.MOVE:
			staticButton.SetToggleState("Off");
			acidButton.SetToggleState("Off");
			waterButton.SetToggleState("Off");
			animaButton.SetToggleState("Off");
			ratButton.SetToggleState("Off");
			destroyButton.SetToggleState("Off");
			backgroundButton.SetToggleState("Off");
			
			if (currentMovableObject) {
				if (currentMovableObject.type == S_MovableObject.ObjectType.CHEESE) {
					cheeseButton.SetToggleState("On");
					// SendMessage with DontRequireReceiver calls SetOverAbsolute on the button's
					// object when a receiver exists and does nothing otherwise.
					cheeseButton.SendMessage("SetOverAbsolute",SendMessageOptions.DontRequireReceiver);
					reelButton.SetToggleState("Off");
				} else {
					cheeseButton.SetToggleState("Off");
					reelButton.SetToggleState("On");
					reelButton.SendMessage("SetOverAbsolute",SendMessageOptions.DontRequireReceiver);
				}
			}
			
			break;
		case EditorStatus.INTERACT:
			staticButton.SetToggleState("Off");
			acidButton.SetToggleState("Off");
			waterButton.SetToggleState("Off");
			animaButton.SetToggleState("Off");
			cheeseButton.SetToggleState("Off");
			reelButton.SetToggleState("Off");
			ratButton.SetToggleState("Off");
			destroyButton.SetToggleState("Off");
			backgroundButton.SetToggleState("Off");
			break;
			
			
		}
	}
	
	
	/// <summary>
	/// Acts only on a real change and finishes with ControlGhostColor. Asking for the active mode,
	/// other than INTERACT, switches to INTERACT, so an icon press turns its own mode off. Example:
	/// water active, WaterIconPressed, result INTERACT. Asking for INTERACT while in INTERACT does
	/// nothing.
	/// </summary>
	public void SetCurrentEditorStatus (EditorStatus status) {
		if (currentEditorStatus != status) {
			currentEditorStatus = status;
			switch (status) {
				
			case EditorStatus.BUILD_ACID:
				editorScript.StartInsertAcidElementsCoroutine();
				S_CursorManager.instance().ChangeCursor(S_CursorManager.CursorType.EDITOR_ACID);
				
				ToggleStateButton(EditorStatus.BUILD_ACID);
				
				labChoosePanel.Dismiss();
				break;
			case EditorStatus.BUILD_STATIC:
				editorScript.StartInsertStaticElementsCoroutine();
				S_CursorManager.instance().ChangeCursor(S_CursorManager.CursorType.EDITOR_STATIC);
				
				ToggleStateButton(EditorStatus.BUILD_STATIC);
				labChoosePanel.Dismiss();
				break;
			case EditorStatus.BUILD_WATER:
				
				
				editorScript.StartInsertWaterElementsCoroutine();
				S_CursorManager.instance().ChangeCursor(S_CursorManager.CursorType.EDITOR_WATER);
				
				ToggleStateButton(EditorStatus.BUILD_WATER);
				
				labChoosePanel.Dismiss();
				break;
			case EditorStatus.DESTROY_MODE:
				
				editorScript.StartDestroyArrayElementsCoroutine();
				S_CursorManager.instance().ChangeCursor(S_CursorManager.CursorType.DESTROY_GAME_IDLE);
				
				labChoosePanel.Dismiss();
				break;
			case EditorStatus.INSERT_BRICKS:
				
				// Creates the brick in hand from the current shape and type indices. The cursor
				// and toggle buttons are left as they were.
				editorScript.InstantiateEditorBrick(brickShapeIndex,brickTypeIndex);
				
				labChoosePanel.Dismiss();
				break;
			case EditorStatus.INSERT_STAR:
				
				editorScript.StartInsertStarsCoroutine();
				S_CursorManager.instance().ChangeCursor(S_CursorManager.CursorType.EDITOR_ANIMA);
				
				ToggleStateButton(EditorStatus.INSERT_STAR);
				labChoosePanel.Dismiss();
				break;
			case EditorStatus.INSERT_RAT:
				
				editorScript.StartInsertRatsCoroutine();
				S_CursorManager.instance().ChangeCursor(S_CursorManager.CursorType.EDITOR_RAT);
				
				ToggleStateButton(EditorStatus.INSERT_RAT);
				labChoosePanel.Dismiss();
				break;
			case EditorStatus.INSERT_DESTROYS:
				
				editorScript.StartInsertDestroysCoroutine();
				S_CursorManager.instance().ChangeCursor(S_CursorManager.CursorType.DESTROY_GAME_IDLE);
				
				ToggleStateButton(EditorStatus.INSERT_DESTROYS);
				labChoosePanel.Dismiss();
				break;
			case EditorStatus.CHOOSE_BG:
				S_CursorManager.instance().ChangeCursor(S_CursorManager.CursorType.NORMAL);
				ToggleStateButton(EditorStatus.CHOOSE_BG);
				break;
			case EditorStatus.INTERACT:
				S_CursorManager.instance().ChangeCursor(S_CursorManager.CursorType.NORMAL);
				// Any brick still held is destroyed when returning to INTERACT.
				if (editorScript.BrickInHand) {
					Destroy(editorScript.BrickInHand);
				}
				
				labChoosePanel.Dismiss();
				ToggleStateButton(EditorStatus.INTERACT);
				break;
			case EditorStatus.MOVE:
				
				S_CursorManager.instance().ChangeCursor(S_CursorManager.CursorType.EDITOR_MOVE);
				
				ToggleStateButton(EditorStatus.MOVE);
				labChoosePanel.Dismiss();
				break;
				
			}
			ControlGhostColor();
		} else if (status != EditorStatus.INTERACT){
			SetCurrentEditorStatus(EditorStatus.INTERACT);
		}
	}
	
	/// <summary>
	/// True when an entry with this shape and type exists.
	/// </summary>
	private bool CheckIfBrickAdded (int brickShape, S_Brick.BrickType brickType) {
		foreach (PUZZLEBRICK_INFO puzzleObj in bricksPuzzle) {
			if (puzzleObj.shape == brickShape && puzzleObj.type == brickType) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Returns the first entry with this shape and type, or -1 when there is none.
	/// </summary>
	public int GetPuzzleBrickIndex (int brickShape, S_Brick.BrickType brickType) {
		for (int i = 0; i < bricksPuzzle.Count; i++) {
			PUZZLEBRICK_INFO puzzleObj = bricksPuzzle[i];
			if (puzzleObj.shape == brickShape && puzzleObj.type == brickType) {
				return i;
			}
		}
		return -1;
	}
	
	public static S_LevelEditor instance () {
		return Instance;
	}
	
	
	/// <summary>
	/// Pushes all five arcade flags to S_MouseCraftEditor, adding the true ones and removing the
	/// false ones.
	/// </summary>
	public void SetArcadeBrickTypes () {
		for (int i =0; i < brickTypesArcade.Length; i++) {
			bool tmp = brickTypesArcade[i];
			if (tmp) {
				S_MouseCraftEditor.instance.AddArcadeBrickType(i);
			} else {
				S_MouseCraftEditor.instance.RemoveArcadeBrickType(i);
			}
		}
	}
	
	public EditorStatus GetCurrentEditorStatus () {
		return currentEditorStatus;
	}
	/// <summary>
	/// Checks in order and stops at the first failure, leaving its message in warnings. The cheese
	/// must exist, be out of liquid and sit on tiles; the reel must exist and be out of liquid; and
	/// at least one arcade type must be enabled.
	/// </summary>
	public bool IsLevelValid () {
		
		warnings.Clear();
		
		if (editorScript.cheeseEditorScript == null) {
			warnings.Add(S_Locals.instance.GetCurrentLanguageString("warningCheese"));
			return false;
		}
		if (editorScript.cheeseEditorScript.CheckIfInLiquid()) {
			warnings.Add(S_Locals.instance.GetCurrentLanguageString("warningCheeseLiquid"));
			return false;
		}
		if (!editorScript.cheeseEditorScript.CheckIfPlacedOnTiles()) {
			warnings.Add(S_Locals.instance.GetCurrentLanguageString("warningCheesePos"));
			return false;
		}
		if (editorScript.reelEditorScript == null) {
			warnings.Add(S_Locals.instance.GetCurrentLanguageString("warningReel"));
			return false;
		}
		if (editorScript.reelEditorScript.CheckIfInLiquid()) {
			warnings.Add(S_Locals.instance.GetCurrentLanguageString("warningReelLiquid"));
			return false;
		}
		if (!ArcadeBrickTypeExists()) {
			warnings.Add(S_Locals.instance.GetCurrentLanguageString("warningArcade"));
			return false;
		}
		
		return true;
		
	}
	
	/// <summary>
	/// True as soon as one flag is set. All five false gives false.
	/// </summary>
	private bool ArcadeBrickTypeExists () {
		for (int i =0; i < brickTypesArcade.Length; i++) {
			bool tmp = brickTypesArcade[i];
			if (tmp) {
				return true;
			}
		}
		return false;
	}

	public bool IsCursorOnGUI () {
		Ray cameraGuiRay = S_GUIManager.instance().guiCamera.ScreenPointToRay(Input.mousePosition);
		// Casts an unlimited ray from the GUI camera through the mouse and tests only colliders on
		// layer 8.
		if (Physics.Raycast(cameraGuiRay,float.PositiveInfinity,1 << 8)) {
			return true;
		} else {
			return false;
		}
	}

	public Collider GetGuiElementColliderFromClick() {
		Ray cameraGuiRay = S_GUIManager.instance().guiCamera.ScreenPointToRay(Input.mousePosition);
		Collider retVal = null;
		RaycastHit hit;
		
		// Tests layers 8 and 15. The closest hit's collider is returned, or null when nothing is
		// hit.
		LayerMask layerMask = (1 << 8) | (1 << 15);
		if (Physics.Raycast(cameraGuiRay,out hit,float.PositiveInfinity,layerMask)) {
			retVal = hit.collider;
		}
		
		return retVal;
	}

	public bool CanInteract() {
		// Reads the flag ControlGhostColor sets on the ghost. The ghost exists only once
		// MouseGhostUpdate has started.
		return tileGhostScript.inputEnabled;
	}
}
