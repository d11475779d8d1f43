// The main menu prefab (S_Settings.menuGUIPrefab, put under the GUI camera by S_GUICamera_MouseCraft.LoadMainMenu):
// S_MainMenu with its panels (main, options, videos, custom levels) and their button mappings, and the nag screen;
// the custom levels list's item prefab (S_LevelItem). Elements place and size themselves (S_GUI_Element: positions
// are fractions of half the screen, sizes are in the 2880x1800 design). S_MainMenu is on the root, so that its Start
// (which hides the panels not shown) comes after the elements' own.
using UnityEngine;

namespace Scenes
{
	public static class MenuPrefab
	{
		const string ClickSound = "ButtonClick";
		public const string NagUrl = "https://example.com/mousecraft";

		/// <summary>
		/// Builds the whole menu inside one Kit.Prefabs scope, including the level item prefab made
		/// by LevelItem, and returns the root from inside that scope. Controls are made by Kit at
		/// the local origin; the S_GUI element on each control is what moves it to its (x, y).
		/// </summary>
		public static GameObject Build()
		{
			using (Kit.Prefabs())
			{
				// built on the layer of GUI being made: the GUI camera shows it once every element is initiated
				GameObject root = Kit.Layer(Kit.Make("MainMenu"), "GUIInit");
				S_MainMenu menu = root.AddComponent<S_MainMenu>();

				#region MAIN PANEL
				menu.mainPanel = Panel("MainPanel", root.transform, true);
				// Each row holds the object name, the S_MainMenu method its click invokes, and the
				// label key. The same key plus "Desc" is the tooltip key, so row 0 gives button
				// "Campaign", method PlayCampaign, label menuCampaign and tooltip
				// menuCampaignDesc.
				string[,] main = {
					{ "Campaign", "PlayCampaign", "menuCampaign" }, { "NewLevel", "CreateNewLevel", "menuNewLevel" },
					{ "CustomLevels", "ShowCustomLevels", "menuCustomLevels" }, { "Options", "ShowOptions", "menuOptions" },
					{ "Videos", "ShowVideos", "menuVideos" }, { "Quit", "QuitGame", "menuQuit" },
				};
				Transform[] mainButtons = new Transform[main.GetLength(0)];
				for (int i = 0; i < mainButtons.Length; i++)
				{
					// The y values step down by 0.18 from 0.45, giving 0.45, 0.27, 0.09, -0.09,
					// -0.27 and -0.45 for the six rows, centred on the screen. The 700x140 size is
					// in design units.
					UIButton button = Button(main[i, 0], menu.mainPanel.transform, 0f, 0.45f - i * 0.18f, 700f, 140f, menu, main[i, 1], main[i, 2]);
					Tooltip(button, main[i, 2] + "Desc", S_Tooltip.TooltipAlignment.RIGHT);
					mainButtons[i] = button.transform;
				}
				// A column: each button's up and down neighbours are the rows above and below it
				// in array order. The first row has no up neighbour and the last has no down
				// neighbour. There are no sliders.
				menu.mainMenuMapping = Mapping(menu.mainPanel.gameObject, S_ButtonMapping.MappingType.MAIN_MENU, mainButtons, false);
				#endregion

				#region OPTIONS
				menu.optionsPanel = Panel("OptionsPanel", root.transform, false);
				S_OptionsController options = menu.optionsPanel.gameObject.AddComponent<S_OptionsController>();
				// The options stack down the panel: the sliders at 0.4 and 0.2, the toggles at 0
				// and -0.2, and the back button at -0.6.
				options.sfxVolumeSlider = Slider("SfxSlider", menu.optionsPanel.transform, 0.4f, options, "SetSFXSliderInInputManager", "optionsSfx");
				options.musicVolumeSlider = Slider("MusicSlider", menu.optionsPanel.transform, 0.2f, options, "SetMusicSliderInInputManager", "optionsMusic");
				options.tooltipsToggleBtn = Toggle("TooltipsToggle", menu.optionsPanel.transform, 0f, options, "TooltipsToggleBtnPressed", "optionsTooltips");
				options.tutorialsToggleBtn = Toggle("TutorialsToggle", menu.optionsPanel.transform, -0.2f, options, "TutorialsToggleBtnPressed", "optionsTutorials");
				UIButton optionsBack = Button("OptionsBack", menu.optionsPanel.transform, 0f, -0.6f, 500f, 120f, menu, "ShowMainPanel", "menuBack");
				// The trailing 0 and 1 mark array indexes 0 and 1, the two sliders, in isSlider.
				// Reordering this array without changing those numbers flags the wrong elements.
				menu.optionsMapping = Mapping(menu.optionsPanel.gameObject, S_ButtonMapping.MappingType.OPTIONS_MENU, new Transform[] {
					options.sfxVolumeSlider.transform, options.musicVolumeSlider.transform, options.tooltipsToggleBtn.transform,
					options.tutorialsToggleBtn.transform, optionsBack.transform }, false, 0, 1);
				#endregion

				#region VIDEOS
				// PRE_INTRO and INTRO from the start, the cut-scene after lab 1 level 4, the outro after the last level
				menu.videosPanel = Panel("VideosPanel", root.transform, false);
				S_VideoView videos = menu.videosPanel.gameObject.AddComponent<S_VideoView>();
				// Index i of both arrays belongs to button Video i. The level numbers are 0-based,
				// so 3 is the fourth level and 19 the twentieth.
				videos.unlockVideosAfterLevelCompleted = new int[] { -1, -1, 3, 19 };
				videos.unlockVideosAfterWorldCompleted = new int[] { 0, 0, 0, 3 };
				videos.videoButtons = new UIButton[4];
				videos.buttonsTooltips = new S_Tooltip[4];
				videos.videoLabelsScripts = new S_GUI_TextMeshElement[4];
				// There are five navigation slots: the four video buttons, then the back button at
				// index 4.
				Transform[] videoElements = new Transform[5];
				for (int i = 0; i < 4; i++)
				{
					// locked: no method to invoke until S_VideoView unlocks it
					UIButton button = Button("Video" + i, menu.videosPanel.transform, 0f, 0.45f - i * 0.22f, 800f, 160f, videos, "", "videoLocked");
					videos.videoButtons[i] = button;
					// The videos panel was created inactive, so the includeInactive argument is
					// what lets this search find the label that Button just added. Without it the
					// result is empty and [0] throws. That label is the only text element under
					// the button at this point.
					videos.videoLabelsScripts[i] = button.GetComponentsInChildren<S_GUI_TextMeshElement>(true)[0];
					videos.buttonsTooltips[i] = Tooltip(button, "videoLockedDesc", S_Tooltip.TooltipAlignment.RIGHT);
					videoElements[i] = button.transform;
				}
				videoElements[4] = Button("VideosBack", menu.videosPanel.transform, 0f, -0.6f, 500f, 120f, menu, "ShowMainPanel", "menuBack").transform;
				menu.videosMapping = Mapping(menu.videosPanel.gameObject, S_ButtonMapping.MappingType.VIDEOS, videoElements, false);
				#endregion

				#region CUSTOM LEVELS
				// Like the options and videos panels, this one starts inactive. S_MainMenu brings
				// it in later.
				menu.customLevelsPanel = Panel("CustomLevelsPanel", root.transform, false);
				S_CustomLevelsMenu customLevels = menu.customLevelsPanel.gameObject.AddComponent<S_CustomLevelsMenu>();
				customLevels.levelItemPrefab = LevelItem();
				GameObject list = Kit.Make("LevelsList", menu.customLevelsPanel.transform);
				customLevels.levelsList = list.AddComponent<UIScrollList>();
				customLevels.levelsList.orientation = UIScrollList.ORIENTATION.HORIZONTAL;
				S_GUI_ScrollList listElement = list.AddComponent<S_GUI_ScrollList>();
				listElement.m_scrollList = customLevels.levelsList;
				// The list's view is 2600x700 in the 2880x1800 design and is centred at y = 0.2,
				// above the action buttons.
				listElement.m_basicViewWidth = 2600f;
				listElement.m_basicViewHeight = 700f;
				listElement.elementTransform = list.transform;
				listElement.yPosition = 0.2f;
				string[,] levelButtons = {
					{ "PlayLevel", "PlaySelectedLevel", "customLevelsPlay" }, { "EditLevel", "EditSelectedLevel", "customLevelsEdit" },
					{ "LevelsFolder", "ShowLevelsFolder", "customLevelsFolder" },
				};
				Transform[] levelElements = new Transform[4];
				for (int i = 0; i < 3; i++)
					levelElements[i] = Button(levelButtons[i, 0], menu.customLevelsPanel.transform, -0.6f + i * 0.4f, -0.45f, 600f, 120f, customLevels, levelButtons[i, 1], levelButtons[i, 2]).transform;
				levelElements[3] = Button("CustomLevelsBack", menu.customLevelsPanel.transform, 0f, -0.7f, 500f, 120f, menu, "ShowMainPanel", "menuBack").transform;
				// row is true, so all four buttons, the back button included, are chained
				// left/right in array order. Back is reached by pressing right from the folder
				// button.
				menu.customLevelsMapping = Mapping(menu.customLevelsPanel.gameObject, S_ButtonMapping.MappingType.LEVEL_EDITOR_MENU, levelElements, true);
				#endregion

				// Added last under the root at z = -2, so it lies in front of the menu panels.
				NagScreen(root.transform);
				return root;
			}
		}

		#region ELEMENTS
		// A panel that shows and hides in the default transition time; the ones S_MainMenu brings in later start hidden.
		static UIBistateInteractivePanel Panel(string name, Transform parent, bool active)
		{
			GameObject go = Kit.Make(name, parent);
			UIBistateInteractivePanel panel = go.AddComponent<UIBistateInteractivePanel>();
			// Components added to an inactive panel afterwards still attach. Its children, though,
			// are inactive in the hierarchy until the panel is shown.
			go.SetActive(active);
			return panel;
		}

		// A sprite element on the control: sized from the design, placed at (x, y), its collider fitted to the sprite.
		static S_GUI_SpriteElement Element(SpriteRoot sprite, float x, float y, float width, float height)
		{
			S_GUI_SpriteElement element = sprite.gameObject.AddComponent<S_GUI_SpriteElement>();
			element.sprite = sprite;
			element.elementTransform = sprite.transform;
			element.xPosition = x;
			element.yPosition = y;
			element.basicWidth = width;
			element.basicHeight = height;
			// The collider is read here, once. A control must get its BoxCollider before Element
			// is called, or ownCollider stays null.
			element.ownCollider = sprite.GetComponent<BoxCollider>();
			return element;
		}

		static UIButton Button(string name, Transform parent, float x, float y, float width, float height, MonoBehaviour target, string method, string labelKey)
		{
			// Kit.Button gets the position (0, 0) and the element gets (x, y). The same width and
			// height serve both as the sprite size and as the element's design size.
			UIButton button = Kit.Button(name, parent, 0f, 0f, width, height, target, method);
			S_GUI_SpriteElement element = Element(button, x, y, width, height);
			element.buttonBase = button;
			element.invokeSoundId = ClickSound;
			Label(button, labelKey, 0f, 0f);
			return button;
		}

		static UIStateToggleBtn Toggle(string name, Transform parent, float y, MonoBehaviour target, string method, string labelKey)
		{
			GameObject go = Kit.Make(name, parent);
			// Added before Element runs at the line below, because Element reads this collider
			// into ownCollider.
			go.AddComponent<BoxCollider>();
			UIStateToggleBtn toggle = go.AddComponent<UIStateToggleBtn>();
			toggle.states = new string[] { "On", "Off" };
			toggle.scriptWithMethodToInvoke = target;
			toggle.methodToInvoke = method;
			// The label's -2.5 is in fractions of the toggle's half width. For a 200-unit toggle
			// that is 2.5 * 100 = 250 design units left of its centre.
			Element(toggle, 0.15f, y, 200f, 120f);
			Label(toggle, labelKey, -2.5f, 0f);
			Tooltip(toggle, labelKey + "Desc", S_Tooltip.TooltipAlignment.RIGHT);
			return toggle;
		}

		// A slider whose press hands the keys' horizontal axis to it (the options' Set*SliderInInputManager).
		static UISlider Slider(string name, Transform parent, float y, MonoBehaviour target, string method, string labelKey)
		{
			GameObject go = Kit.Make(name, parent);
			// The collider is added before ownCollider reads it further down.
			go.AddComponent<BoxCollider>();
			UISlider slider = go.AddComponent<UISlider>();
			slider.scriptWithMethodToInvoke = target;
			slider.methodToInvoke = method;
			slider.whenToInvoke = POINTER_INFO.INPUT_EVENT.PRESS;
			S_GUI_Slider element = go.AddComponent<S_GUI_Slider>();
			element.sprite = slider;
			element.slider = slider;
			element.buttonBase = slider;
			element.elementTransform = go.transform;
			element.ownCollider = go.GetComponent<BoxCollider>();
			element.xPosition = 0.15f;
			element.yPosition = y;
			element.basicWidth = 1000f;
			element.basicHeight = 60f;
			element.knobWidth = 80f;
			element.knobHeight = 120f;
			// 40 is half of the 80-unit knob width.
			element.stopKnobFromEdge = 40f;
			// -0.9 of the slider's half width of 500 places the label 450 design units left of
			// centre, near the slider's left end.
			Label(slider, labelKey, -0.9f, 0f);
			S_Tooltip tooltip = Tooltip(slider, labelKey + "Desc", S_Tooltip.TooltipAlignment.TOP);
			tooltip.isSlider = true;
			return slider;
		}

		// A localized label inside a control, placed by the control's size (x, y fractions of its half size).
		static S_GUI_TextMeshElement Label(SpriteRoot control, string key, float x, float y)
		{
			// The text starts at size 1 and z = -1, in front of its control. The element then
			// sizes it from basicCharacterSize and places it in local space relative to
			// parentSprite.
			TextMesh text = Kit.Text(control.name + "Label", control.transform, 0f, 0f, "", 1f);
			text.transform.localPosition = new Vector3(0f, 0f, -1f);
			S_GUI_TextMeshElement element = text.gameObject.AddComponent<S_GUI_TextMeshElement>();
			element.textMesh = text;
			element.elementTransform = text.transform;
			// An empty key turns localization off, so the text stays blank until the element's
			// owner sets it, as with the level item names.
			element.useLocals = key.Length > 0;
			element.localsKey = key;
			element.basicCharacterSize = 40f;
			element.setLocal = true;
			element.parentSprite = control;
			element.xPosition = x;
			element.yPosition = y;
			return element;
		}

		static S_Tooltip Tooltip(AutoSpriteControlBase control, string key, S_Tooltip.TooltipAlignment alignment)
		{
			S_Tooltip tooltip = control.gameObject.AddComponent<S_Tooltip>();
			Kit.Set(tooltip, "thisControlScript", control);
			Kit.Set(tooltip, "p_useLocals", true);
			tooltip.m_localsKey = key;
			tooltip.alignment = alignment;
			tooltip.margin = new Vector2(20f, 0f);
			// Looks up whatever S_GUI_Element is already on the control. Each caller therefore
			// adds the control's element before calling Tooltip.
			tooltip.parentSprite = control.GetComponent<S_GUI_Element>();
			return tooltip;
		}

		// The keys' graph: a column (up/down) or a row (left/right), no second or third choices.
		static S_ButtonMapping Mapping(GameObject go, S_ButtonMapping.MappingType type, Transform[] elements, bool row, params int[] sliders)
		{
			S_ButtonMapping mapping = go.AddComponent<S_ButtonMapping>();
			mapping.thisMapping = type;
			mapping.uiElements = elements;
			// Neighbours are flattened into four slots per element, at index i * 4 + the
			// MappingMovement value. Slots not filled below stay null, so the ends do not wrap
			// around.
			mapping.uiElementsNeighbours = new Transform[elements.Length * 4];
			mapping.secondaryUIElementsNeighbours = new Transform[elements.Length * 4];
			mapping.thirdlyUIElementsNeighbours = new Transform[elements.Length * 4];
			mapping.isSlider = new bool[elements.Length];
			// Every index in sliders must be below elements.Length, or this line throws.
			foreach (int slider in sliders) mapping.isSlider[slider] = true;
			int previous = (int)(row ? S_ButtonMapping.MappingMovement.LEFT : S_ButtonMapping.MappingMovement.UP);
			int next = (int)(row ? S_ButtonMapping.MappingMovement.RIGHT : S_ButtonMapping.MappingMovement.DOWN);
			for (int i = 0; i < elements.Length; i++)
			{
				// In a column, element 2 of the main menu gets element 1 in slot 8 + UP and
				// element 3 in slot 8 + DOWN.
				if (i > 0) mapping.uiElementsNeighbours[i * 4 + previous] = elements[i - 1];
				if (i < elements.Length - 1) mapping.uiElementsNeighbours[i * 4 + next] = elements[i + 1];
			}
			return mapping;
		}
		#endregion

		#region LEVEL ITEM
		// An item of the custom levels list: the button (its background), the thumbnail, the overlay of an unsnapped
		// item and the level's name, small and big. S_CustomLevelsMenu places it.
		static GameObject LevelItem()
		{
			// The button is given no target because its S_LevelItem exists only two lines later;
			// the target is set once the item is made.
			UIButton button = Kit.Button("LevelItem", null, 0f, 0f, 300f, 220f, null, "LevelButtonPressed");
			Kit.Layer(button.gameObject, "GUI");
			S_LevelItem item = button.gameObject.AddComponent<S_LevelItem>();
			button.scriptWithMethodToInvoke = item;
			item.bgElement = Element(button, 0f, 0f, 300f, 220f);
			// The element still sizes the background, but position is left alone.
			item.bgElement.dontSetPosition = true;
			item.bgElement.buttonBase = button;
			item.bgElement.invokeSoundId = ClickSound;
			// Shader.Find returns null for a shader that is not in the build, and a null is what
			// S_LevelItem would then receive.
			item.snappedShader = Shader.Find("Unlit/Texture");
			item.unsnappedShader = Shader.Find("Custom/Grayscale");

			GameObject preview = Kit.Make("Preview", button.transform, 0f, 0f, -0.5f);
			item.previewRenderer = preview.AddComponent<MeshRenderer>();
			item.previewRenderer.sharedMaterial = Kit.Material(Color.white);
			// Sized and placed relative to the button through setLocal and parentSprite, so the
			// thumbnail follows the item wherever it is put.
			item.previewSprite_simple = preview.AddComponent<S_GUI_SpriteElement_Simple>();
			item.previewSprite_simple.sprite = preview.AddComponent<SimpleSprite>();
			item.previewSprite_simple.elementTransform = preview.transform;
			item.previewSprite_simple.setLocal = true;
			item.previewSprite_simple.parentSprite = button;

			GameObject overlay = Kit.Make("Overlay", button.transform, 0f, 0f, -1f);
			// A half-transparent black quad at z = -1, in front of the preview at -0.5.
			overlay.AddComponent<MeshRenderer>().sharedMaterial = Kit.Material(new Color(0f, 0f, 0f, 0.5f));
			item.overlayElement = overlay.AddComponent<S_GUI_SpriteElement>();
			item.overlayElement.sprite = overlay.AddComponent<SimpleSprite>();
			item.overlayElement.elementTransform = overlay.transform;
			item.overlayElement.setLocal = true;
			item.overlayElement.parentSprite = button;

			item.textMeshScriptSnapped = Label(button, "", 0.3f, -0.8f);
			item.levelNameTextMeshSnapped = item.textMeshScriptSnapped.textMesh;
			item.textMeshScriptUnsnapped = Label(button, "", 0f, -0.7f);
			item.levelNameTextMeshUnsnapped = item.textMeshScriptUnsnapped.textMesh;
			// The unsnapped name is reduced to 25 from the 40 that Label sets; the snapped name
			// keeps 40.
			item.textMeshScriptUnsnapped.basicCharacterSize = 25f;
			return button.gameObject;
		}
		#endregion

		#region NAG SCREEN
		// The "get MouseCraft" prompt over the menu: a dimmed background with two dialogues and two buttons, at the
		// bottom right. "Get" opens the link (S_OpenLink_Button) and tells the nag screen to go.
		static void NagScreen(Transform parent)
		{
			GameObject go = Kit.Make("NagScreen", parent, 0f, 0f, -2f);
			S_NagScreen nag = go.AddComponent<S_NagScreen>();

			nag.mainPanel = Panel("NagMain", go.transform, true);
			nag.backgroundRenderer = nag.mainPanel.gameObject.AddComponent<MeshRenderer>();
			nag.backgroundRenderer.sharedMaterial = Kit.Material(new Color(0f, 0f, 0f, 0.6f));
			// Starts disabled; the renderer is handed to S_NagScreen with the dialogue and button
			// renderers.
			nag.backgroundRenderer.enabled = false;
			S_GUI_SpriteElement background = nag.mainPanel.gameObject.AddComponent<S_GUI_SpriteElement>();
			background.sprite = nag.mainPanel.gameObject.AddComponent<SimpleSprite>();
			background.elementTransform = nag.mainPanel.transform;
			background.fullScreenWidth = true;
			background.fullScreenHeight = true;
			// Stretched to the full screen width and height, and scaled on both axes. The
			// dialogues below take it as parentSprite.
			background.scaleType = S_GUI_Element.GUIScaleType.SCALE_BY_BOTH;
			nag.nagScreenSpriteScript = background;

			nag.dialoguePanel1 = Dialogue("NagDialogue1", nag.mainPanel.transform, background.sprite, "nagDialogue1", out nag.dialogue1Renderer);
			nag.dialoguePanel2 = Dialogue("NagDialogue2", nag.mainPanel.transform, background.sprite, "nagDialogue2", out nag.dialogue2Renderer);

			nag.buttonsPanel = Panel("NagButtons", nag.mainPanel.transform, true);
			// No target yet, for the same reason as the level item: the link component is added
			// next and becomes the target two lines later.
			UIButton get = Kit.Button("NagGet", nag.buttonsPanel.transform, 0f, 0f, 500f, 120f, null, "OnClick");
			S_OpenLink_Button link = get.gameObject.AddComponent<S_OpenLink_Button>();
			link.m_url = NagUrl;
			// Besides opening NagUrl, the link sends messageToSend to the nag screen object, where
			// S_NagScreen sits.
			link.additionalGameObjectToInvoke = go;
			link.messageToSend = "GetMouseCraft";
			get.scriptWithMethodToInvoke = link;
			UIButton dontGet = Kit.Button("NagDontGet", nag.buttonsPanel.transform, 0f, 0f, 500f, 120f, nag, "DontGetMouseCraft");
			foreach (UIButton button in new[] { get, dontGet })
			{
				// Both buttons sit at y = -0.8, with Get at x = 0.4 and Don't Get further right at
				// 0.75.
				S_GUI_SpriteElement element = Element(button, button == get ? 0.4f : 0.75f, -0.8f, 500f, 120f);
				element.buttonBase = button;
				element.invokeSoundId = ClickSound;
				Label(button, button == get ? "nagGet" : "nagDontGet", 0f, 0f);
			}
			nag.button1Renderer = get.gameObject.AddComponent<MeshRenderer>();
			nag.button2Renderer = dontGet.gameObject.AddComponent<MeshRenderer>();
		}

		// A dialogue panel: its localized text, at the bottom right of the background.
		static UIBistateInteractivePanel Dialogue(string name, Transform parent, SpriteRoot background, string key, out Renderer renderer)
		{
			UIBistateInteractivePanel panel = Panel(name, parent, true);
			TextMesh text = panel.gameObject.AddComponent<TextMesh>();
			// The text and its renderer sit on the panel object itself. The renderer is returned
			// through out so that S_NagScreen holds it.
			renderer = panel.gameObject.AddComponent<MeshRenderer>();
			renderer.sharedMaterial = Kit.Material(Color.white);
			S_GUI_TextMeshElement element = panel.gameObject.AddComponent<S_GUI_TextMeshElement>();
			element.textMesh = text;
			element.elementTransform = panel.transform;
			element.useLocals = true;
			element.localsKey = key;
			element.basicCharacterSize = 40f;
			element.setLocal = true;
			element.parentSprite = background;
			element.xPosition = 0.4f;
			// 0.4 and -0.4 are fractions of the full-screen background's half size, placing the
			// text right of and below its centre.
			element.yPosition = -0.4f;
			return panel;
		}
		#endregion
	}
}
