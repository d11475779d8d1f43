using UnityEngine;
using System.Collections;

/*
 * The main menu (the menu GUI prefab, S_Settings.menuGUIPrefab, that S_GUICamera_MouseCraft.LoadMainMenu puts
 * under the GUI camera). Its panels: the main one (campaign, new level, custom levels, options, videos, quit),
 * the options (S_OptionsController), the videos gallery (S_VideoView) and the custom levels (S_CustomLevelsMenu).
 * One panel is shown at a time, with its button mapping for the keys and the pad.
 * The buttons invoke the methods of the BUTTONS region.
 */
public class S_MainMenu : MonoBehaviour
{
	#region VARIABLES
	public UIBistateInteractivePanel mainPanel;
	public UIBistateInteractivePanel optionsPanel;
	public UIBistateInteractivePanel videosPanel;
	public UIBistateInteractivePanel customLevelsPanel;

	public S_ButtonMapping mainMenuMapping;
	public S_ButtonMapping optionsMapping;
	public S_ButtonMapping videosMapping;
	public S_ButtonMapping customLevelsMapping;

	private static S_MainMenu Instance;

	private UIBistateInteractivePanel p_currentPanel;
	private S_ButtonMapping p_currentMapping;
	private bool p_started = false;
	private bool p_leavingMenu = false;
	#endregion

	#region INITIALIZATION
	public static S_MainMenu instance()
	{
		return Instance;
	}

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		p_started = true;

		// back from the level editor or from a custom level: the custom levels list; back from a video: the videos
		UIBistateInteractivePanel firstPanel = mainPanel;
		S_ButtonMapping firstMapping = mainMenuMapping;

		S_LevelLoader levelLoader = S_LevelLoader.instance();
		if (levelLoader != null)
		{
			switch (levelLoader.LastSceneName)
			{
				case "levelEditor":
					firstPanel = customLevelsPanel;
					firstMapping = customLevelsMapping;
					break;
				case "videoPlayer":
				case "videoPlayer_ffmpeg":
					firstPanel = videosPanel;
					firstMapping = videosMapping;
					break;
			}
		}

		if (firstPanel == null)
		{
			firstPanel = mainPanel;
			firstMapping = mainMenuMapping;
		}

		HidePanel(optionsPanel, firstPanel);
		HidePanel(videosPanel, firstPanel);
		HidePanel(customLevelsPanel, firstPanel);
		HidePanel(mainPanel, firstPanel);

		p_currentPanel = firstPanel;
		p_currentMapping = firstMapping;
		if (p_currentPanel != null && !p_currentPanel.gameObject.activeSelf)
		{
			p_currentPanel.gameObject.SetActive(true);
		}

		MenuShown();
	}

	void OnEnable()
	{
		// shown again by S_GUICamera_MouseCraft.LoadMainMenu (after a video)
		if (p_started)
		{
			p_leavingMenu = false;
			MenuShown();
		}
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/** the menu is up: the loading panel goes away, the menu music plays and the keys walk the current panel */
	private void MenuShown()
	{
		S_LevelLoader levelLoader = S_LevelLoader.instance();
		if (levelLoader != null)
		{
			levelLoader.HideLoadingPanel();
		}

		// the first time (from the logo) nobody else starts it; the volumes are the ones of the options
		if (!AudioController.IsPlaying("MainTheme"))
		{
			AudioController.SetCategoryVolume("SFX", S_Settings.Instance.GetSfxVolume());
			AudioController.SetCategoryVolume("Music", S_Settings.Instance.GetMusicVolume());
			AudioController.PlayMusic("MainTheme");
		}

		StartCoroutine(SetMappingAfterFrame());
	}

	/** the elements place themselves in their Start: the cursor goes to the first one after that */
	private IEnumerator SetMappingAfterFrame()
	{
		yield return null;

		if (p_currentMapping != null)
		{
			p_currentMapping.SetThisButtonMapping();
		}
	}

	private void HidePanel(UIBistateInteractivePanel panel, UIBistateInteractivePanel shownPanel)
	{
		if (panel != null && panel != shownPanel && panel.gameObject.activeSelf)
		{
			panel.gameObject.SetActive(false);
		}
	}
	#endregion

	#region PANELS
	/** dismisses the current panel and brings in the other; its mapping is set once it is in */
	private void ShowPanel(UIBistateInteractivePanel panel, S_ButtonMapping mapping)
	{
		if (panel == null)
		{
			Debug.LogError("S_MainMenu: the panel to show is missing!");
			return;
		}

		if (panel == p_currentPanel || p_leavingMenu)
		{
			return;
		}

		if (p_currentPanel != null)
		{
			p_currentPanel.Dismiss();
		}

		p_currentPanel = panel;
		p_currentMapping = mapping;

		panel.AddTempTransitionDelegate(PanelBroughtIn);
		panel.BringIn();
	}

	private void PanelBroughtIn(UIPanelBase panel, EZTransition transition)
	{
		if (panel == p_currentPanel && p_currentMapping != null)
		{
			p_currentMapping.SetThisButtonMapping();
		}
	}
	#endregion

	#region BUTTONS
	/** the campaign: the world map */
	private void PlayCampaign()
	{
		S_LevelLoader levelLoader = S_LevelLoader.instance();
		if (p_leavingMenu || levelLoader.LoadingScene)
		{
			return;
		}

		p_leavingMenu = true;
		levelLoader.LoadScene("mapa", "menu", true);
		S_GUICamera_MouseCraft.instance().DestroyMainMenuGUI();
	}

	/** a new level in the level editor */
	private void CreateNewLevel()
	{
		S_LevelLoader levelLoader = S_LevelLoader.instance();
		if (p_leavingMenu || levelLoader.LoadingScene)
		{
			return;
		}

		p_leavingMenu = true;
		// the editor warns before a save overwrites one of these
		S_CustomLevelsMenu.FindCustomLevelNames();
		levelLoader.LoadEmptyLevelInEditor();
	}

	private void ShowCustomLevels()
	{
		ShowPanel(customLevelsPanel, customLevelsMapping);
	}

	private void ShowOptions()
	{
		ShowPanel(optionsPanel, optionsMapping);
	}

	private void ShowVideos()
	{
		ShowPanel(videosPanel, videosMapping);
	}

	/** back to the main panel from the others */
	private void ShowMainPanel()
	{
		ShowPanel(mainPanel, mainMenuMapping);
	}

	private void QuitGame()
	{
		if (p_leavingMenu)
		{
			return;
		}
		Application.Quit();
	}

	/// <summary>
	/// A video of the gallery starts (S_VideoView): the menu is put away, as it is, until the video brings
	/// the player back (S_GUICamera_MouseCraft.LoadMainMenu shows it again).
	/// </summary>
	public void GoToVideo()
	{
		p_leavingMenu = true;

		GameObject menuObject = gameObject;
		S_GUICamera_MouseCraft guiCamera = S_GUICamera_MouseCraft.instance();
		if (guiCamera != null && guiCamera.menuGUIObject != null)
		{
			menuObject = guiCamera.menuGUIObject;
		}
		menuObject.SetActive(false);
	}
	#endregion
}
