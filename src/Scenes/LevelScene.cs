// The level scenes universalLevel1..4 (one per lab), built in code: the lab's assets (S_WorldAssets), the camera rig
// with the brick camera and its effects, the grid, the brick rail, the cat, and S_Brick_Manager with its prefabs and
// its HUD (info, tools, mini map, pause and options, win and game-over panels) drawn by the GUI cameras. The level
// itself comes from the XML that S_LevelLoader holds.
using UnityEngine;

namespace Scenes
{
	public static class LevelScene
	{
		/// <summary>
		/// Lab colours in lab order. Build reads them as LabColors[lab - 1], so only labs 1 to 4
		/// have a colour and any other lab throws IndexOutOfRangeException. The lab's darker shades
		/// come from multiplying this colour, by 0.8 for the cages and by 0.5 for the background
		/// and the cat's shadow.
		/// </summary>
		static readonly Color[] LabColors = {
			new Color(0.45f, 0.5f, 0.6f), new Color(0.35f, 0.55f, 0.35f), new Color(0.55f, 0.45f, 0.3f), new Color(0.5f, 0.35f, 0.6f),
		};
		// The screen in pixels (the GUI cameras show 1 unit a pixel) and the GUI scale of a 1080 pixel high screen.
		static float s_halfWidth, s_halfHeight, s_unit;

		/// <summary>
		/// The lambda captures lab, so each name builds its own lab. Lab 3 registers
		/// "universalLevel3", and the engine calls Build(3) whenever it builds that scene.
		/// </summary>
		public static void Register(int lab) { Engine.RegisterScene("universalLevel" + lab, () => Build(lab)); }

		/// <summary>
		/// The steps run in order: prefab builders, screen values, lab, cameras, grid, rail, cat,
		/// manager, HUD. Each later section reads what the earlier ones made, such as the rig's
		/// transform, the holder and the effects.
		/// </summary>
		public static void Build(int lab)
		{
			// The builders come first because later sections read their members, such as
			// LevelPrefabs.StaticElement, BrickPrefabs.Buttons and TutorialPrefabs.Screens.
			Persistent.Build();
			LevelPrefabs.Build();
			BrickPrefabs.Build();
			TutorialPrefabs.Build();
			// These statics are overwritten on every Build and read by Px, Py and the HUD helpers,
			// so they must be set before Hud runs. On a 1920 by 1080 screen they are 960, 540 and
			// 1. At 720 high, s_unit is 0.667, so a 30 pixel label is drawn 20 high.
			s_halfWidth = Screen.width / 2f;
			s_halfHeight = Screen.height / 2f;
			s_unit = Screen.height / 1080f;
			// Lab 1 reads index 0. The colour is read once here and reused by every tinted asset
			// below.
			Color labColor = LabColors[lab - 1];

			#region LAB
			// Fields given by name go through Kit.Set, while public fields such as toonRampTexture
			// and the cat colours are assigned directly below.
			S_WorldAssets assets = Kit.Make("WorldAssets").AddComponent<S_WorldAssets>();
			Kit.Set(assets, "staticElementPrefab", LevelPrefabs.StaticElement(labColor));
			Kit.Set(assets, "staticElementMergedMeshMaterial", Kit.Material(labColor));
			// Multiplying a Color by a float scales its alpha as well, so the cages get alpha 0.8
			// and the 0.5 shades get alpha 0.5.
			Kit.Set(assets, "cageLeftPrefab", LevelPrefabs.Cage("CageLeft", labColor * 0.8f));
			Kit.Set(assets, "cageRightPrefab", LevelPrefabs.Cage("CageRight", labColor * 0.8f));
			Kit.Set(assets, "machinePrefabs", new GameObject[] { LevelPrefabs.Machine("MachineLeft", labColor), LevelPrefabs.Machine("MachineRight", labColor) });
			// At z 30 the background lies behind the grid at 16.3, the cages at 17 and the rail at
			// 14.5, as seen from the brick camera at the origin.
			GameObject background = Kit.Make("Background", null, 0f, 0f, 30f);
			Kit.Quad(background, 60f, 35f).sharedMaterial = Kit.Material(labColor * 0.5f);
			Animation fans = Kit.Animation(background, Kit.Clip("fans", 4f));
			// The clip's wrap mode is set to Loop before Play, so the fans repeat endlessly
			// instead of stopping after four seconds.
			fans.clip.wrapMode = WrapMode.Loop;
			fans.Play();
			Kit.Set(assets, "backgroundAnimations", new Animation[] { fans });
			// A blank 4 by 1 texture fills the toon ramp slot.
			assets.toonRampTexture = new Texture2D(4, 1);
			assets.catHighlightColor = labColor;
			assets.catShadowColor = labColor * 0.5f;
			assets.catRimColor = Color.white;
			assets.catRimPower = 2f;
			#endregion

			#region CAMERAS
			// The rig moves (wide levels, shakes, the way to the next level); the brick camera at its origin looks at the
			// grid 16 units away (S_GlobalVariables.activeZ).
			GameObject rig = Kit.Make("Cameras");
			// The brick camera renders only the Default, Layer_0 and Layer_1_Bricks layers. The
			// GUI, Presenter and VideoOverlay layers are left to the cameras made next.
			Camera brickCamera = Kit.Camera("BrickCamera", rig.transform, false, 55f, new string[] { "Default", "Layer_0", "Layer_1_Bricks" }, 0f);
			brickCamera.nearClipPlane = 0.3f;
			// The MainCamera tag lets Unity's Camera.main return this camera.
			brickCamera.tag = "MainCamera";
			// The three effects start disabled. The end of Build hands them to the manager as
			// activePauseEffect, sunShaftsScript and screenOverlayScript.
			GrayscaleEffect grayscale = brickCamera.gameObject.AddComponent<GrayscaleEffect>();
			SunShafts shafts = brickCamera.gameObject.AddComponent<SunShafts>();
			ScreenOverlay overlay = brickCamera.gameObject.AddComponent<ScreenOverlay>();
			grayscale.enabled = shafts.enabled = overlay.enabled = false;
			// The feature presenter's brick over the darkened level, and over a cut-scene (S_BrickPresenter); its blueprint
			// 1000 above the GUI's place
			foreach (string layer in new string[] { "Presenter", "VideoOverlay" })
			{
				// Depth-only clearing keeps the image already rendered, so these cameras draw
				// their one layer over it.
				Camera over = Kit.Camera(layer + "Camera", rig.transform, false, 55f, new string[] { layer }, layer == "Presenter" ? 2f : 11f);
				over.clearFlags = CameraClearFlags.Depth;
			}
			// This camera has no parent, so it stays put while the rig moves.
			Camera bluePrintCamera = Kit.Camera("BluePrintCamera", null, true, Screen.height / 2f, new string[] { "Presenter" }, 1f);
			bluePrintCamera.transform.position = new Vector3(0f, 1000f, -100f);
			bluePrintCamera.clearFlags = CameraClearFlags.Depth;
			#endregion

			#region GRID
			// The returned object is not used here.
			Grid();
			#endregion

			#region RAIL
			// The rail hangs at the top of the view and moves with the camera
			GameObject holderObject = Kit.Layer(Kit.Make("BrickHolder", rig.transform, 0f, 5.6f, 14.5f), "Layer_0");
			S_BrickHolder holder = holderObject.AddComponent<S_BrickHolder>();
			Kit.Set(holder, "p_thisTransform", holderObject.transform);
			holder.p_brickPrefabs = BrickPrefabs.Buttons;
			holder.positions = new Transform[5];
			// Five slots 4 apart, centred on the holder: i = 0 gives x -8 and i = 4 gives x 8.
			for (int i = 0; i < 5; i++) holder.positions[i] = Kit.Make("Slot" + i, holderObject.transform, -8f + 4f * i, 0f, 0f).transform;
			// x 24 lies outside the 22 wide collider, which spans -11 to 11. The start position
			// copies the last slot's (8, 0, 0).
			holder.p_spawnPosition = new Vector3(24f, 0f, 0f);
			holder.p_startPosition = holder.positions[4].localPosition;
			holder.hookDestroyPrefab = BrickPrefabs.HookDebris;
			// Eases from 0 to 1 over one unit of time, slow at both ends.
			holder.moveBricksCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
			Kit.Animation(holderObject, Kit.Clip("railShake", 0.5f));
			BoxCollider railBox = holderObject.AddComponent<BoxCollider>();
			// The 22 by 3 box covers the five slots from -8 to 8 with a margin. It is a thin sheet
			// offset 0.5 in z.
			railBox.center = new Vector3(0f, 0f, 0.5f);
			railBox.size = new Vector3(22f, 3f, 0.1f);
			#endregion

			#region CAT, MUSIC, STATS
			// The cat has no parent, so unlike the rail it does not follow the rig.
			GameObject catObject = Kit.Make("Cat", null, 10.5f, -5.3f, 14f);
			S_Cat cat = catObject.AddComponent<S_Cat>();
			cat.catTransform = catObject.transform;
			cat.catRenderer = Kit.Quad(catObject, 1.5f, 2f);
			// Seven clips are added in this order. The show, hide, idle, win, loose, mouseDeath
			// and animaCollected names are the ones the cat's code has to play.
			cat.catAnimation = Kit.Animation(catObject, Kit.Clip("show", 1f), Kit.Clip("hide", 0.8f), Kit.Clip("idle", 2f), Kit.Clip("win", 1.5f),
				Kit.Clip("loose", 1.5f), Kit.Clip("mouseDeath", 1f), Kit.Clip("animaCollected", 1f));
			Kit.Make("CameraDrag").AddComponent<S_Camera_Drag>();
			Kit.Make("MusicController").AddComponent<S_MusicController>();
			Kit.Make("StatsInLevel").AddComponent<S_StatsInLevel>();
			#endregion

			#region BRICK MANAGER
			GameObject managerObject = Kit.Make("BrickManager");
			S_Brick_Manager manager = managerObject.AddComponent<S_Brick_Manager>();
			Kit.Set(manager, "assetsHolder", assets);
			Kit.Set(manager, "p_brickPrefabs", BrickPrefabs.Bricks);
			// The mesh arrays are empty named meshes of the given counts, for example StaticMesh0
			// to StaticMesh18.
			Kit.Set(manager, "p_staticMeshes", Meshes("StaticMesh", 19));
			Kit.Set(manager, "p_frameMeshes", Meshes("LiquidFrameMesh", 24));
			Kit.Set(manager, "p_liquidMeshes", Meshes("LiquidMesh", 24));
			Kit.Set(manager, "reelPrefab", LevelPrefabs.Reel);
			Kit.Set(manager, "cheesePrefab", LevelPrefabs.Cheese);
			Kit.Set(manager, "mousePrefab", LevelPrefabs.Mouse);
			Kit.Set(manager, "ratPrefab", LevelPrefabs.Rat);
			Kit.Set(manager, "starPrefab", LevelPrefabs.Star);
			Kit.Set(manager, "destroyCollectiblePrefab", LevelPrefabs.DestroyToken);
			Kit.Set(manager, "waterElementPrefab", LevelPrefabs.Water);
			Kit.Set(manager, "acidElementPrefab", LevelPrefabs.Acid);
			Kit.Set(manager, "invisibleWallLeft", LevelPrefabs.InvisibleWallLeft);
			Kit.Set(manager, "invisibleWallRight", LevelPrefabs.InvisibleWallRight);
			Kit.Set(manager, "p_pointOfInterestParticlePrefab", LevelPrefabs.PointOfInterestParticle);
			Kit.Set(manager, "p_summaryScreenPrefab", LevelPrefabs.SummaryScreen);
			Kit.Set(manager, "p_summaryScreenNoAnimaPrefab", LevelPrefabs.SummaryScreenNoAnima);
			Kit.Set(manager, "p_screenPrefabs", TutorialPrefabs.Screens);
			Kit.Set(manager, "p_featurePrefabs", PresenterPrefabs.Build());
			// Each merged mesh is its own object, with an empty mesh and a material of its colour:
			// the lab colour, gray, blue or green.
			Kit.Set(manager, "p_staticElementMergedMesh", MergedMesh("StaticElements", labColor));
			Kit.Set(manager, "p_liquidFrameMergedMesh", MergedMesh("LiquidFrames", Color.gray));
			Kit.Set(manager, "p_waterElementMergedMesh", MergedMesh("WaterElements", Color.blue));
			Kit.Set(manager, "p_acidElementMergedMesh", MergedMesh("AcidElements", Color.green));
			Kit.Set(manager, "p_brickCamera", brickCamera);
			Kit.Set(manager, "p_mainCameraTransform", rig.transform);
			// The middle cage marker shares the grid's x and y (0, -0.5) and sits just behind it
			// at z 17.
			Kit.Set(manager, "p_middleCageTransform", Kit.Make("MiddleCage", null, 0f, -0.5f, 17f).transform);
			// The way to the next level: the camera speeds up to the cages, goes on at that speed, and slows down at the new level
			Kit.Set(manager, "transitionStartCurve", new AnimationCurve(new Keyframe(0f, 0f, 0f, 0f), new Keyframe(1f, 1f, 2f, 2f)));
			Kit.Set(manager, "transitionEndCurve", new AnimationCurve(new Keyframe(0f, 0f, 2f, 2f), new Keyframe(1f, 1f, 0f, 0f)));
			Kit.Set(manager, "activePauseEffect", grayscale);
			Kit.Set(manager, "sunShaftsScript", shafts);
			Kit.Set(manager, "screenOverlayScript", overlay);
			#endregion

			// The HUD comes last because it writes into the manager and the holder built above.
			Hud(manager, holder);
		}

		// The active field, 10 cells high, its bottom row at y -5 (S_Brick_Manager.CalculateIndex); S_Grid sizes it.
		internal static GameObject Grid()
		{
			// The grid quad is 1 by 1, scaled to 15 by 10. Centred at y -0.5, it spans -5.5 to
			// 4.5, so with cells 1 high the bottom row's centre is y -5 and the top row's is 4. In
			// x it spans -7.5 to 7.5.
			GameObject gridObject = Kit.Make("Grid", null, 0f, -0.5f, 16.3f);
			gridObject.transform.localScale = new Vector3(15f, 10f, 1f);
			S_Grid grid = gridObject.AddComponent<S_Grid>();
			Kit.Set(grid, "p_thisTransform", gridObject.transform);
			Kit.Set(grid, "p_activeFieldRenderer", Kit.Quad(gridObject, 1f, 1f));
			// The stripe clip loops, as the fans do.
			Animation stripes = Kit.Animation(gridObject, Kit.Clip("stripeMask", 2f));
			stripes.clip.wrapMode = WrapMode.Loop;
			Kit.Set(grid, "p_stripeMaskAnimation", stripes);
			// Both masks start as blank 4 by 4 textures.
			Kit.Set(grid, "p_stripeMask", new Texture2D(4, 4));
			Kit.Set(grid, "p_circleMask", new Texture2D(4, 4));
			return gridObject;
		}

		/// <summary>
		/// Each mesh is named by the prefix plus its index, so Meshes("LiquidMesh", 24) runs from
		/// LiquidMesh0 to LiquidMesh23. A count of 0 gives an empty array, and a negative count
		/// makes the array allocation throw OverflowException.
		/// </summary>
		internal static Mesh[] Meshes(string name, int count)
		{
			Mesh[] meshes = new Mesh[count];
			for (int i = 0; i < count; i++) meshes[i] = new Mesh { name = name + i };
			return meshes;
		}

		/// <summary>
		/// The mesh takes the object's name. The caller gets the filter, and the object and its
		/// renderer are reached through it.
		/// </summary>
		internal static MeshFilter MergedMesh(string name, Color color)
		{
			GameObject go = Kit.Make(name);
			MeshFilter filter = go.AddComponent<MeshFilter>();
			filter.sharedMesh = new Mesh { name = name };
			go.AddComponent<MeshRenderer>().sharedMaterial = Kit.Material(color);
			return filter;
		}

		#region HUD
		// Drawn by the GUI cameras (1 unit a pixel): positions are fractions of the half screen from its centre, sizes are
		// pixels of a 1080 pixel high screen. Nearer the camera (lower z) covers what is behind.
		static void Hud(S_Brick_Manager manager, S_BrickHolder holder)
		{
			// Children of the HUD take z relative to its 10. Negative offsets bring a child
			// nearer, so the -10 menus cover the -5 pause overlay, which covers the 0 toolbars.
			GameObject hud = Kit.Layer(Kit.Make("HUD", null, 0f, 0f, 10f), "GUI");

			// At -20, the rail's scroll icon is the nearest HUD element. It starts hidden, and the
			// holder gets both its renderer and its transform.
			GameObject scrollIcon = Kit.Make("RailScrollIcon", hud.transform, 0f, 0f, -20f);
			holder.scrollIconRenderer = Kit.Quad(scrollIcon, 60f * s_unit, 60f * s_unit);
			holder.scrollIconRenderer.enabled = false;
			holder.scrollIconTransform = scrollIcon.transform;

			#region INFO
			// The info and tools panels start active. The pause, options and end panels are made
			// inactive.
			UIBistateInteractivePanel info = Panel<UIBistateInteractivePanel>("InfoPanel", hud.transform, 0f, true);
			Kit.Set(manager, "p_infoPanel", info);
			// The labels start empty for the manager to fill. At 1920 by 1080, Px(-0.9) is -864
			// and Py(0.9) is 486.
			manager.levelNumberLabel = Kit.Text("LevelLabel", info.transform, Px(-0.9f), Py(0.9f), "", 30f * s_unit, TextAnchor.MiddleLeft);
			GameObject mice = Kit.Make("MiceCounter", info.transform, Px(-0.9f), Py(0.8f), 0f);
			Kit.Quad(mice, 40f * s_unit, 40f * s_unit);
			// The count's text starts 50 scaled pixels right of its 40 pixel icon.
			manager.miceCounterLabel = Kit.Text("MiceLabel", mice.transform, 50f * s_unit, 0f, "", 30f * s_unit, TextAnchor.MiddleLeft);
			GameObject anima = Kit.Make("StarCounter", info.transform, Px(-0.9f), Py(0.7f), 0f);
			Kit.Quad(anima, 40f * s_unit, 40f * s_unit);
			manager.starCounterLabel = Kit.Text("StarLabel", anima.transform, 50f * s_unit, 0f, "", 30f * s_unit, TextAnchor.MiddleLeft);
			#endregion

			#region TOOLS
			// The play and speed buttons share a place, and are drawn at half size (S_Brick_Manager scales their roots)
			UIBistateInteractivePanel tools = Panel<UIBistateInteractivePanel>("ToolsPanel", hud.transform, 0f, true);
			Kit.Set(manager, "p_toolsPanel", tools);
			// Play and speed share the point (0.86, -0.84), and the speed's disabled cover sits
			// there too, one unit nearer.
			GameObject playRoot = Root("PlayRoot", tools.transform, 0.86f, -0.84f);
			// Control places the button at the root's origin; the root carries the position.
			UIButton play = Control<UIButton>("PlayButton", playRoot.transform, 0f, 0f, 240f, manager, "PlayOrSpeedButtonPressed", "levelPlay");
			Kit.Set(manager, "p_playButton", play);
			GameObject speedRoot = Root("SpeedRoot", tools.transform, 0.86f, -0.84f);
			Kit.Set(manager, "p_speedToggleBtn", Toggle("SpeedToggle", speedRoot.transform, 240f, manager, "PlayOrSpeedButtonPressed", "levelSpeed"));
			Kit.Set(manager, "p_speedDisabledObject", Disabled("SpeedDisabled", tools.transform, 0.86f, -0.84f));
			// Scaling by half makes the 240 pixel play and speed buttons show as 120, the size of
			// the other tool buttons and of the disabled covers.
			playRoot.transform.localScale = speedRoot.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

			GameObject pauseRoot = Root("ActivePauseRoot", tools.transform, 0.68f, -0.84f);
			Kit.Set(manager, "p_activePauseToggleBtn", Toggle("ActivePauseToggle", pauseRoot.transform, 120f, manager, "ToggleActivePause", "levelActivePause"));
			Kit.Set(manager, "p_activePauseDisabledObject", Disabled("ActivePauseDisabled", tools.transform, 0.68f, -0.84f));

			GameObject undoRoot = Root("UndoRoot", tools.transform, 0.5f, -0.84f);
			Kit.Set(manager, "p_undoButton", Control<UIButton>("UndoButton", undoRoot.transform, 0f, 0f, 120f, manager, "UndoFromButton", "levelUndo"));

			GameObject destroyRoot = Root("DestroyRoot", tools.transform, -0.86f, -0.84f);
			UIStateToggleBtn destroy = Toggle("DestroyToggle", destroyRoot.transform, 120f, manager, "ChangeDestroyModeLeft", "levelDestroy");
			Kit.Animation(destroy.gameObject, Kit.Clip("destroyReady", 1f));
			Kit.Set(manager, "p_destroyToggleBtn", destroy);
			// The counter is offset up and right from the destroy button and sits one unit in
			// front of it.
			GameObject counter = Kit.Make("DestroyCounter", destroyRoot.transform, 70f * s_unit, 50f * s_unit, -1f);
			Kit.Set(manager, "p_destroyTimesCounter", counter);
			Kit.Set(manager, "p_destroyTimesCounterLabel", Kit.Text("DestroyCount", counter.transform, 0f, 0f, "0", 30f * s_unit));

			// Shows once a mouse is at the cheese: the level ends with the mice that made it
			Kit.Set(manager, "p_nextLevelButton", Control<UIButton>("FinishButton", tools.transform, Px(0.86f), Py(-0.55f), 120f, manager, "EndLevel", "levelFinish"));

			// This root hangs from the HUD, not from the tools panel, so deactivating the tools
			// panel leaves the pause toggle shown.
			GameObject pauseToggleRoot = Root("PauseRoot", hud.transform, 0.92f, 0.88f);
			Kit.Set(manager, "p_pauseToggleBtn", Toggle("PauseToggle", pauseToggleRoot.transform, 100f, manager, "ShowPauseMenu", "levelPause"));
			#endregion

			MiniMap(manager, hud.transform);

			#region PAUSE, OPTIONS
			UIBistateInteractivePanel pauseOverlay = Panel<UIBistateInteractivePanel>("PauseOverlay", hud.transform, -5f, false);
			// The quad's size is twice the half screen, so it covers the whole screen in black at
			// 60 percent alpha. It gets a collider of the same size.
			Kit.Quad(pauseOverlay.gameObject, 2f * s_halfWidth, 2f * s_halfHeight).sharedMaterial = Kit.Material(new Color(0f, 0f, 0f, 0.6f));
			pauseOverlay.gameObject.AddComponent<BoxCollider>().size = new Vector3(2f * s_halfWidth, 2f * s_halfHeight, 1f);
			Kit.Set(manager, "p_pauseMenuOverlay", pauseOverlay);

			UIPanel pauseButtons = Panel<UIPanel>("PauseButtons", hud.transform, -10f, false);
			Kit.Set(manager, "p_pauseButtons", pauseButtons);
			// The four buttons form a column at y 0.3, 0.1, -0.1 and -0.3, matching the column
			// mapping made for them below.
			UIButton resume = MenuButton("Resume", pauseButtons.transform, 0f, 0.3f, manager, "HidePauseMenu", "pauseResume");
			UIButton restart = MenuButton("Restart", pauseButtons.transform, 0f, 0.1f, manager, "RepeatLevelFromButton", "pauseRestart");
			UIButton options = MenuButton("Options", pauseButtons.transform, 0f, -0.1f, manager, "ShowOptionsFromButton", "menuOptions");
			UIButton quit = MenuButton("QuitToMenu", pauseButtons.transform, 0f, -0.3f, manager, "ReturnToMainMenu", "quitToMenu");
			S_ActiveControl quitControl = quit.gameObject.AddComponent<S_ActiveControl>();
			quitControl.p_control = quit;
			// Find relies on MenuButton naming the label name + "Label". If that name changes,
			// Find returns null and the GetComponent call throws.
			quitControl.textLabel = quit.transform.Find("QuitToMenuLabel").GetComponent<TextMesh>();
			// Component.renderer gives the label's renderer, which receives the font colours.
			quitControl.fontRenderer = quitControl.textLabel.renderer;
			quitControl.fontColorNormal = Color.white;
			quitControl.fontColorOver = Color.yellow;
			quitControl.fontColorActive = new Color(1f, 0.6f, 0f);
			quitControl.fontColorDisabled = Color.gray;
			manager.quitToMenuControl = quitControl;
			manager.quitToMenuTextMeshScript = quitControl.textLabel.GetComponent<S_GUI_TextMeshElement>();

			// The options panel has the same depth as the pause buttons, and both start inactive.
			UIPanel optionsButtons = Panel<UIPanel>("OptionsButtons", hud.transform, -10f, false);
			Kit.Set(manager, "p_optionsButtons", optionsButtons);
			Label("OptionsTitle", optionsButtons.transform, 0f, Py(0.5f), "menuOptions", 50f);
			// The options of the main menu, inside the level
			S_OptionsController optionsController = optionsButtons.gameObject.AddComponent<S_OptionsController>();
			// The two sliders take options indices 0 and 1 in the options mapping, which is why
			// those entries are marked as sliders there.
			optionsController.sfxVolumeSlider = Slider("SfxSlider", optionsButtons.transform, 0.3f, optionsController, "SetSFXSliderInInputManager", "optionsSfx");
			optionsController.musicVolumeSlider = Slider("MusicSlider", optionsButtons.transform, 0.1f, optionsController, "SetMusicSliderInInputManager", "optionsMusic");
			optionsController.tooltipsToggleBtn = Toggle("TooltipsToggle", Root("TooltipsRoot", optionsButtons.transform, -0.1f, -0.15f).transform, 100f, optionsController, "TooltipsToggleBtnPressed", "optionsTooltips");
			optionsController.tutorialsToggleBtn = Toggle("TutorialsToggle", Root("TutorialsRoot", optionsButtons.transform, 0.1f, -0.15f).transform, 100f, optionsController, "TutorialsToggleBtnPressed", "optionsTutorials");
			// Back calls the manager, not the options controller.
			UIButton back = MenuButton("OptionsBack", optionsButtons.transform, 0f, -0.5f, manager, "HideOptionsFromButton", "menuBack");
			#endregion

			#region END PANELS
			UIBistateInteractivePanel win = Panel<UIBistateInteractivePanel>("WinPanel", hud.transform, -10f, false);
			Kit.Set(manager, "p_winPanel", win);
			Label("WinTitle", win.transform, 0f, Py(0.6f), "levelWon", 60f);
			// The three buttons form a row at x -0.3, 0 and 0.3. The game-over panel has two
			// buttons, at ±0.15.
			UIButton winRestart = MenuButton("WinRestart", win.transform, -0.3f, -0.62f, manager, "RepeatLevelFromButton", "pauseRestart");
			UIButton winQuit = MenuButton("WinQuit", win.transform, 0f, -0.62f, manager, "ReturnToMainMenu", "quitToMenu");
			UIButton winNext = MenuButton("WinNext", win.transform, 0.3f, -0.62f, manager, "LoadNextLevel", "levelNext");

			UIBistateInteractivePanel lost = Panel<UIBistateInteractivePanel>("GameOverPanel", hud.transform, -10f, false);
			Kit.Set(manager, "p_gameOverPanel", lost);
			Label("GameOverTitle", lost.transform, 0f, Py(0.6f), "levelLost", 60f);
			UIButton lostRestart = MenuButton("GameOverRestart", lost.transform, -0.15f, -0.62f, manager, "RepeatLevelFromButton", "pauseRestart");
			UIButton lostQuit = MenuButton("GameOverQuit", lost.transform, 0.15f, -0.62f, manager, "ReturnToMainMenu", "quitToMenu");

			// The end of a custom level (played from the list or from the editor)
			UIBistateInteractivePanel editor = Panel<UIBistateInteractivePanel>("GameOverEditorPanel", hud.transform, -10f, false);
			Kit.Set(manager, "p_gameOverEditorModePanel", editor);
			Label("EditorTitle", editor.transform, 0f, Py(0.6f), "levelOver", 60f);
			UIButton editorRestart = MenuButton("EditorRestart", editor.transform, -0.3f, -0.62f, manager, "RepeatLevelFromButton", "pauseRestart");
			UIButton editorEdit = MenuButton("EditorEdit", editor.transform, 0f, -0.62f, manager, "ReturnToEditorFromButton", "returnToEdit");
			UIButton editorQuit = MenuButton("EditorQuit", editor.transform, 0.3f, -0.62f, manager, "ReturnToMainMenu", "returnToEditorList");
			#endregion

			#region BUTTON MAPPINGS
			// What the keys and the pad walk on each screen
			Kit.Set(manager, "gameButtonMapping", Mapping(hud, S_ButtonMapping.MappingType.GAME, true, play.transform, undoRoot.transform.GetChild(0),
				pauseRoot.transform.GetChild(0), destroy.transform, pauseToggleRoot.transform.GetChild(0)));
			Kit.Set(manager, "pauseButtonMapping", Mapping(hud, S_ButtonMapping.MappingType.GAME_PAUSE, false, resume.transform, restart.transform, options.transform, quit.transform));
			S_ButtonMapping optionsMapping = Mapping(hud, S_ButtonMapping.MappingType.GAME_PAUSE_OPTIONS, false, optionsController.sfxVolumeSlider.transform,
				optionsController.musicVolumeSlider.transform, optionsController.tooltipsToggleBtn.transform, optionsController.tutorialsToggleBtn.transform, back.transform);
			// isSlider comes back from Mapping all false, one entry per element; the first two
			// entries are the volume sliders.
			optionsMapping.isSlider[0] = optionsMapping.isSlider[1] = true;
			Kit.Set(manager, "optionsButtonMapping", optionsMapping);
			Kit.Set(manager, "winPanelButtonMapping", Mapping(hud, S_ButtonMapping.MappingType.WIN_PANEL, true, winRestart.transform, winQuit.transform, winNext.transform));
			Kit.Set(manager, "gameOverPanelButtonMapping", Mapping(hud, S_ButtonMapping.MappingType.GAMEOVER_PANEL, true, lostRestart.transform, lostQuit.transform));
			Kit.Set(manager, "gameOverEditorButtonMapping", Mapping(hud, S_ButtonMapping.MappingType.GAMEOVER_EDITOR_PANEL, true, editorRestart.transform, editorEdit.transform, editorQuit.transform));
			#endregion
		}

		// The mini map of a level wider than the screen: the level's width, the part on screen (its highlight), the cheese,
		// the reel and an icon for each mouse, rat, anima stone and destroy token. A click or a drag moves the camera.
		static void MiniMap(S_Brick_Manager manager, Transform hud)
		{
			GameObject panel = Kit.Make("MiniMapPanel", hud, Px(0f), Py(-0.9f), 0f);
			Kit.Set(manager, "p_miniMapPanelObject", panel);
			GameObject mapObject = Kit.Make("MiniMap", panel.transform);
			S_MiniMap map = mapObject.AddComponent<S_MiniMap>();
			map.miniMapSpriteManager = mapObject.AddComponent<SpriteManager>();
			mapObject.AddComponent<MeshRenderer>();
			map.sprite = mapObject.AddComponent<PackedSprite>();
			map.sprite.SetSize(800f * s_unit, 60f * s_unit);
			map.backgroundSpriteElement = mapObject.AddComponent<S_GUI_SpriteElement>();
			map.backgroundSpriteElement.elementTransform = mapObject.transform;
			map.backgroundSpriteElement.sprite = map.sprite;
			map.backgroundSpriteElement.scaleType = S_GUI_Element.GUIScaleType.NOT_SCALE;
			map.backgroundSpriteElement.dontSetPosition = true;
			map.backgroundSpriteElement.ownCollider = mapObject.AddComponent<BoxCollider>();

			GameObject highlight = Kit.Make("Highlight", mapObject.transform, 0f, 0f, -0.1f);
			highlight.AddComponent<MeshRenderer>();
			map.highlightSprite = highlight.AddComponent<PackedSprite>();
			map.highlightSpriteElement = highlight.AddComponent<S_GUI_SpriteElement>();
			map.highlightSpriteElement.elementTransform = highlight.transform;
			map.highlightSpriteElement.sprite = map.highlightSprite;
			map.highlightSpriteElement.scaleType = S_GUI_Element.GUIScaleType.SCALE_BY_HEIGHT;
			map.highlightSpriteElement.basicWidth = 200f;
			map.highlightSpriteElement.basicHeight = 100f;
			map.highlightSpriteElement.dontSetPosition = true;

			map.cheeseIcon = MapIcon("CheeseIcon", mapObject.transform, map.sprite);
			map.reelIcon = MapIcon("ReelIcon", mapObject.transform, map.sprite);
			using (Kit.Prefabs())
			{
				map.mouseIconPrefab = MapIcon("MouseIcon", null, null).gameObject;
				map.ratIconPrefab = MapIcon("RatIcon", null, null).gameObject;
				map.animaIconPrefab = MapIcon("AnimaIcon", null, null).gameObject;
				map.destroyIconPrefab = MapIcon("DestroyIcon", null, null).gameObject;
			}
		}

		// An icon on the mini map, placed along its width (S_MiniMap.SetIconPosition).
		static S_GUI_SpriteElement MapIcon(string name, Transform parent, SpriteRoot map)
		{
			// At -0.2 the icons are nearer than the highlight at -0.1, which is nearer than the
			// map. They are on the GUI layer whatever their parent.
			GameObject go = Kit.Layer(Kit.Make(name, parent, 0f, 0f, -0.2f), "GUI");
			go.AddComponent<MeshRenderer>();
			S_GUI_SpriteElement icon = go.AddComponent<S_GUI_SpriteElement>();
			icon.elementTransform = go.transform;
			icon.sprite = go.AddComponent<PackedSprite>();
			icon.sprite.SetSize(30f * s_unit, 30f * s_unit);
			// The sprite is sized in scaled pixels (30), and basicWidth and basicHeight are set to
			// 50.
			icon.basicWidth = icon.basicHeight = 50f;
			icon.scaleType = S_GUI_Element.GUIScaleType.SCALE_BY_HEIGHT;
			icon.setLocal = true;
			icon.parentSprite = map;
			return icon;
		}

		/// <summary>
		/// Takes a fraction of the half screen from the centre. At 1920 wide, Px(0.86) is 825.6,
		/// and Py(-0.84) at 1080 high is -453.6.
		/// </summary>
		static float Px(float x) { return x * s_halfWidth; }
		static float Py(float y) { return y * s_halfHeight; }

		static T Panel<T>(string name, Transform parent, float z, bool shown) where T : UIPanelBase
		{
			// The panel component is added before SetActive, so inactive panels already have it
			// when the manager gets them.
			GameObject go = Kit.Make(name, parent, 0f, 0f, z);
			T panel = go.AddComponent<T>();
			go.SetActive(shown);
			return panel;
		}

		// The root of a button, the object the manager shows, hides and scales.
		static GameObject Root(string name, Transform parent, float x, float y)
		{
			return Kit.Make(name, parent, Px(x), Py(y), 0f);
		}

		// What covers a button that can't be used now.
		static GameObject Disabled(string name, Transform parent, float x, float y)
		{
			GameObject go = Kit.Make(name, parent, Px(x), Py(y), -1f);
			Kit.Quad(go, 120f * s_unit, 120f * s_unit).sharedMaterial = Kit.Material(new Color(0.3f, 0.3f, 0.3f, 0.8f));
			return go;
		}

		// An EZ GUI control that calls the manager's method, with its localized label under it.
		static T Control<T>(string name, Transform parent, float x, float y, float size, MonoBehaviour target, string method, string labelKey) where T : AutoSpriteControlBase
		{
			// The control is square, size × s_unit on each side. Its label sits 0.65 of that size
			// below it, with a text size of a fifth. For 120 at 1080 high, the label is 78 pixels
			// down with size 24, and Label scales that size again.
			T control = Kit.Control<T>(name, parent, x, y, size * s_unit, size * s_unit, target, method);
			Label(name + "Label", control.transform, 0f, -0.65f * size * s_unit, labelKey, size / 5f);
			return control;
		}

		static UIStateToggleBtn Toggle(string name, Transform parent, float size, MonoBehaviour target, string method, string labelKey)
		{
			UIStateToggleBtn toggle = Control<UIStateToggleBtn>(name, parent, 0f, 0f, size, target, method, labelKey);
			// Toggles get exactly two states, Normal and Active.
			toggle.states = new string[] { "Normal", "Active" };
			return toggle;
		}

		// A volume slider of the options, its label on its left; its press hands the keys' horizontal axis to it.
		static UISlider Slider(string name, Transform parent, float y, MonoBehaviour target, string method, string labelKey)
		{
			// The slider is centred at Px(0.1) and its label is placed 480 scaled pixels to its
			// left. The collider matches the 600 by 40 size.
			GameObject go = Kit.Make(name, parent, Px(0.1f), Py(y), 0f);
			UISlider slider = go.AddComponent<UISlider>();
			slider.SetSize(600f * s_unit, 40f * s_unit);
			slider.knobSize = new Vector2(50f * s_unit, 80f * s_unit);
			slider.scriptWithMethodToInvoke = target;
			slider.methodToInvoke = method;
			slider.whenToInvoke = POINTER_INFO.INPUT_EVENT.PRESS;
			go.AddComponent<BoxCollider>().size = new Vector3(600f * s_unit, 40f * s_unit, 1f);
			Label(name + "Label", go.transform, -480f * s_unit, 0f, labelKey, 40f);
			return slider;
		}

		// A wide button of a menu panel, with its label on it.
		static UIButton MenuButton(string name, Transform parent, float x, float y, MonoBehaviour target, string method, string labelKey)
		{
			GameObject go = Kit.Make(name, parent, Px(x), Py(y), 0f);
			UIButton button = go.AddComponent<UIButton>();
			button.SetSize(400f * s_unit, 90f * s_unit);
			button.scriptWithMethodToInvoke = target;
			button.methodToInvoke = method;
			go.AddComponent<BoxCollider>().size = new Vector3(400f * s_unit, 90f * s_unit, 1f);
			// Moving the label to z -1 puts it in front of its button.
			Label(name + "Label", go.transform, 0f, 0f, labelKey, 40f).transform.localPosition = new Vector3(0f, 0f, -1f);
			return button;
		}

		// A text in the current language (S_GUI_TextMeshElement sets and sizes it at its start).
		static TextMesh Label(string name, Transform parent, float x, float y, string key, float size)
		{
			// Passes the size scaled by s_unit and a second value of size × 1800 / 1080. For 40
			// that is 40 at 1080 high and 66.67.
			return Kit.Label(name, parent, x, y, 0f, key, size * s_unit, size * 1800f / 1080f).textMesh;
		}

		// A button mapping: its elements in a row (left/right) or a column (up/down).
		static S_ButtonMapping Mapping(GameObject host, S_ButtonMapping.MappingType type, bool row, params Transform[] elements)
		{
			// The enum's name forms the object name, for example GAME_PAUSEMapping.
			S_ButtonMapping mapping = Kit.Make(type + "Mapping", host.transform).AddComponent<S_ButtonMapping>();
			mapping.thisMapping = type;
			mapping.uiElements = elements;
			mapping.isSlider = new bool[elements.Length];
			// Each element has a block of four neighbour slots. The secondary and third arrays
			// stay all null.
			mapping.uiElementsNeighbours = new Transform[elements.Length * 4];
			mapping.secondaryUIElementsNeighbours = new Transform[elements.Length * 4];
			mapping.thirdlyUIElementsNeighbours = new Transform[elements.Length * 4];
			for (int i = 0; i < elements.Length; i++)
			{
				// The direction's int value is the offset inside an element's block. In a row of
				// three, element 1 gets element 0 at 4 + LEFT and element 2 at 4 + RIGHT. The ends
				// get no wrap, and a single element gets no neighbours.
				int previous = (int)(row ? S_ButtonMapping.MappingMovement.LEFT : S_ButtonMapping.MappingMovement.UP);
				int next = (int)(row ? S_ButtonMapping.MappingMovement.RIGHT : S_ButtonMapping.MappingMovement.DOWN);
				if (i > 0) mapping.uiElementsNeighbours[i * 4 + previous] = elements[i - 1];
				if (i < elements.Length - 1) mapping.uiElementsNeighbours[i * 4 + next] = elements[i + 1];
			}
			return mapping;
		}
		#endregion
	}
}
