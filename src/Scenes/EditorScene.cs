// The level editor scene (levelEditor), built in code: the orthographic cameras over the grid, the level model
// (S_Brick_ManagerEditor, with the editor variants of the cheese, reel, star, rat and destroy token), the level writer
// (S_MouseCraftEditor, kept across scenes) and S_LevelEditor with its GUI drawn by the GUI camera: the tool buttons, the
// brick buttons with their type menu, the puzzle list (S_PuzzleBrickListItem) and the arcade types, the width and
// destroy counters, the lab choice, and the modal windows with the level name field.
using UnityEngine;

namespace Scenes
{
	public static class EditorScene
	{
		static readonly Color LabColor = new Color(0.45f, 0.5f, 0.6f);
		// The screen in pixels (the GUI camera shows 1 unit a pixel) and the GUI scale of a 1080 pixel high screen.
		static float s_halfWidth, s_halfHeight, s_unit;

		public static void Build()
		{
			Persistent.Build();
			LevelPrefabs.Build();
			BrickPrefabs.Build();
			// Set before anything is laid out, since Px, Py and every size read them. On a 1280 x
			// 720 screen s_halfWidth is 640, s_halfHeight 360 and s_unit 0.667, so a 90 pixel
			// button is 60 pixels.
			s_halfWidth = Screen.width / 2f;
			s_halfHeight = Screen.height / 2f;
			s_unit = Screen.height / 1080f;

			// The level writer, kept across scenes (its Awake gives way to the one already there)
			Kit.Make("MouseCraftEditor").AddComponent<S_MouseCraftEditor>();

			#region LAB
			S_WorldAssets assets = Kit.Make("WorldAssets").AddComponent<S_WorldAssets>();
			Kit.Set(assets, "staticElementPrefab", LevelPrefabs.StaticElement(LabColor));
			Kit.Set(assets, "staticElementMergedMeshMaterial", Kit.Material(LabColor));
			#endregion

			#region CAMERAS
			// The rig pans over wide levels; its orthographic cameras zoom together (the placed bricks on their own layer).
			GameObject rig = Kit.Make("Cameras", null, 0f, 1f, 0f);
			Camera brickCamera = Kit.Camera("BrickCamera", rig.transform, true, 7.3f, new string[] { "Default", "Ignore Raycast", "Layer_0" }, 0f);
			// The MainCamera tag makes Camera.main return the brick camera.
			brickCamera.tag = "MainCamera";
			Camera bricksCamera = Kit.Camera("PlacedBricksCamera", rig.transform, true, 7.3f, new string[] { "Layer_1_Bricks" }, 1f);
			// Clearing only the depth buffer keeps the image already drawn, so the placed bricks
			// are drawn over what the brick camera drew before them.
			bricksCamera.clearFlags = CameraClearFlags.Depth;
			#endregion

			#region GRID
			// The active field, 10 cells high, its bottom row at y -5 (S_Brick_Manager.CalculateIndex). In the editor it keeps
			// its collider (the bounds a brick must be in), out of the way of the pointer.
			Kit.Layer(LevelScene.Grid(), "Ignore Raycast");
			#endregion

			#region LEVEL MODEL
			// Before the editor GUI, so that its Start (the new or loaded level) comes first.
			S_Brick_ManagerEditor manager = Kit.Make("BrickManagerEditor").AddComponent<S_Brick_ManagerEditor>();
			manager.isEditor = true;
			manager.cameraLayer2 = bricksCamera;
			manager.dragCamera = brickCamera;
			Kit.Set(manager, "assetsHolder", assets);
			Kit.Set(manager, "p_brickPrefabs", BrickPrefabs.Bricks);
			Kit.Set(manager, "p_staticMeshes", LevelScene.Meshes("StaticMesh", 19));
			Kit.Set(manager, "p_frameMeshes", LevelScene.Meshes("LiquidFrameMesh", 24));
			Kit.Set(manager, "p_liquidMeshes", LevelScene.Meshes("LiquidMesh", 24));
			Kit.Set(manager, "p_staticElementMergedMesh", LevelScene.MergedMesh("StaticElements", LabColor));
			Kit.Set(manager, "p_brickCamera", brickCamera);
			Kit.Set(manager, "p_mainCameraTransform", rig.transform);
			using (Kit.Prefabs())
			{
				// The cheese quad is 2 x 1 with offset (-0.5, 0). Placed at its index less the
				// offset, its centre is half a cell right of the index, so it covers that cell and
				// the one on its right. The reel, 3 x 2 with (0, -0.5), covers the cell, its two
				// sides and the three above.
				Kit.Set(manager, "cheesePrefab", Movable<S_CheeseEditor>("CheeseEditor", S_MovableObject.ObjectType.CHEESE, 2f, 1f, new Vector3(-0.5f, 0f, 0f), 1, Color.yellow));
				Kit.Set(manager, "reelPrefab", Movable<S_ReelEditor>("ReelEditor", S_MovableObject.ObjectType.REEL, 3f, 2f, new Vector3(0f, -0.5f, 0f), 1, Color.gray));
				Kit.Set(manager, "starPrefab", Token<S_StarEditor>("StarEditor", new Color(0.6f, 0.9f, 1f)));
				Kit.Set(manager, "ratPrefab", Token<S_RatEditor>("RatEditor", new Color(0.5f, 0.4f, 0.35f)));
				Kit.Set(manager, "destroyCollectiblePrefab", Token<S_DestroyEditor>("DestroyEditor", Color.red));
			}
			Kit.Set(manager, "waterElementPrefab", LevelPrefabs.Water);
			Kit.Set(manager, "acidElementPrefab", LevelPrefabs.Acid);
			#endregion

			Gui();
		}


		#region PREFABS
		// The cheese (2 cells) or the reel (3 x 2 cells) that the editor carries and drops: placed at its index less the
		// offset, picked up by a click (S_MovableObject.OnMouseDown).
		static GameObject Movable<T>(string name, S_MovableObject.ObjectType type, float width, float height, Vector3 offset, int moveOffset, Color color) where T : S_MovableObject
		{
			GameObject root = Kit.Make(name);
			T movable = root.AddComponent<T>();
			movable.type = type;
			Kit.Set(movable, "p_thisTransform", root.transform);
			Kit.Set(movable, "p_positionOffset", offset);
			Kit.Set(movable, "p_moveOffset", moveOffset);
			Kit.Quad(root, width, height).sharedMaterial = Kit.Material(color);
			// The collider has the quad's size, so clicks land on the whole visible shape.
			root.AddComponent<BoxCollider>().size = new Vector3(width, height, 1f);
			return root;
		}

		// A star, rat or destroy token of the editor: one cell, under the pointer's clicks.
		static GameObject Token<T>(string name, Color color) where T : MonoBehaviour
		{
			GameObject root = Kit.Make(name);
			root.AddComponent<T>();
			Kit.Quad(root, 0.8f, 0.8f).sharedMaterial = Kit.Material(color);
			// A token is 0.8 of a cell, leaving a gap to its neighbours.
			root.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.8f, 1f);
			return root;
		}

		// The cell under the pointer: one tile, two for the cheese, six for the reel (the cell, right, left, and the three above).
		static GameObject TileGhost()
		{
			using (Kit.Prefabs())
			{
				GameObject root = Kit.Make("TileGhost");
				S_TileGhost ghost = root.AddComponent<S_TileGhost>();
				// The cell comes first and its right neighbour second, then the rest of the reel's
				// six.
				Vector2[] cells = { Vector2.zero, Vector2.right, -Vector2.right, Vector2.up, Vector2.up + Vector2.right, Vector2.up - Vector2.right };
				ghost.ghostTileTransforms = new Transform[cells.Length];
				for (int i = 0; i < cells.Length; i++)
				{
					GameObject tile = Kit.Make("GhostTile" + i, root.transform, cells[i].x, cells[i].y, -0.2f);
					// With an alpha of 0.4 the level shows through the ghost.
					Kit.Quad(tile, 1f, 1f).sharedMaterial = Kit.Material(new Color(0f, 1f, 0f, 0.4f));
					ghost.ghostTileTransforms[i] = tile.transform;
				}
				return root;
			}
		}
		#endregion

		#region GUI
		// Drawn by the GUI camera (1 unit a pixel): positions are fractions of the half screen from its centre, sizes are
		// pixels of a 1080 pixel high screen. The tools on the left, the bricks, the puzzle list (where a brick dropped above
		// the grid goes) and the counters along the top, the level's width and the file buttons on the right.
		static void Gui()
		{
			GameObject root = Kit.Layer(Kit.Make("EditorGUI", null, 0f, 0f, 10f), "GUI");
			S_LevelEditor editor = root.AddComponent<S_LevelEditor>();
			editor.tileGhostPrefab = TileGhost();
			editor.currentEditorStatus = S_LevelEditor.EditorStatus.INTERACT;

			#region TOOLS
			GameObject tools = Kit.Make("Tools", root.transform);
			// The row order is the index order read in the assignments below and the up and down
			// order of the button mapping; a new row shifts both.
			string[,] toolList = {
				{ "StaticTool", "StaticIconPressed" }, { "WaterTool", "WaterIconPressed" }, { "AcidTool", "AcidIconPressed" },
				{ "AnimaTool", "StarIconPressed" }, { "RatTool", "RatIconPressed" }, { "DestroyTool", "DestroyIconPressed" },
				{ "CheeseTool", "SpawnCheeseAndSnap" }, { "ReelTool", "SpawnReelAndSnap" }, { "LabTool", "LabChoosePressed" },
			};
			UIStateToggleBtn[] toolButtons = new UIStateToggleBtn[toolList.GetLength(0)];
			Transform[] mapped = new Transform[toolButtons.Length];
			for (int i = 0; i < toolButtons.Length; i++)
			{
				// The rows step down 0.15 of the half height from 0.6, so the ninth tool, the lab,
				// is at -0.6. That is the height of the lab panel, which puts the labs beside it.
				toolButtons[i] = Toggle(toolList[i, 0], tools.transform, Px(-0.9f), Py(0.6f - 0.15f * i), 90f, editor, toolList[i, 1], "Off", "On");
				// 60 pixels right of the button's centre and aligned left, so the label starts
				// past the 90 pixel button.
				Label(toolList[i, 0] + "Label", toolButtons[i].transform, 60f * s_unit, 0f, "editor" + toolList[i, 0], 22f, TextAnchor.MiddleLeft);
				mapped[i] = toolButtons[i].transform;
			}
			editor.staticButton = toolButtons[0];
			editor.waterButton = toolButtons[1];
			editor.acidButton = toolButtons[2];
			editor.animaButton = toolButtons[3];
			editor.ratButton = toolButtons[4];
			editor.destroyButton = toolButtons[5];
			editor.cheeseButton = toolButtons[6];
			editor.reelButton = toolButtons[7];
			editor.backgroundButton = toolButtons[8];
			GameObject labIcon = Kit.Make("LabIcon", editor.backgroundButton.transform, 0f, 0f, -0.5f);
			editor.labBackgroundIcon = labIcon.AddComponent<PackedSprite>();
			editor.labBackgroundIcon.animations = new string[] { "lab1", "lab2", "lab3", "lab4" };

			// The labs, beside the lab button
			editor.labChoosePanel = Panel<UIBistateInteractivePanel>("LabChoosePanel", tools.transform, Px(-0.9f), Py(-0.6f), false);
			UIRadioBtn[] labs = new UIRadioBtn[4];
			for (int i = 0; i < 4; i++)
			{
				// At 1080 pixels high the labs are 170, 280, 390 and 500 pixels right of the
				// panel: 110 apart, 90 wide.
				labs[i] = Control<UIRadioBtn>("Lab" + (i + 1), editor.labChoosePanel.transform, (170f + 110f * i) * s_unit, 0f, 90f, editor, "Lab" + (i + 1) + "ButtonPressed");
				Label("Lab" + (i + 1) + "Label", labs[i].transform, 0f, 0f, "mapLab" + (i + 1), 20f);
			}
			editor.lab1RadioBtn = labs[0];
			editor.lab2RadioBtn = labs[1];
			editor.lab3RadioBtn = labs[2];
			editor.lab4RadioBtn = labs[3];

			S_ButtonMapping mapping = Kit.Make("LevelEditorMapping", root.transform).AddComponent<S_ButtonMapping>();
			mapping.thisMapping = S_ButtonMapping.MappingType.LEVEL_EDITOR;
			mapping.uiElements = mapped;
			mapping.isSlider = new bool[mapped.Length];
			// Four slots per element, indexed by MappingMovement. Only up and down are set, so the
			// tools form one column with no wrap: the first has no up, the last no down.
			mapping.uiElementsNeighbours = new Transform[mapped.Length * 4];
			mapping.secondaryUIElementsNeighbours = new Transform[mapped.Length * 4];
			mapping.thirdlyUIElementsNeighbours = new Transform[mapped.Length * 4];
			for (int i = 0; i < mapped.Length; i++)
			{
				if (i > 0) mapping.uiElementsNeighbours[i * 4 + (int)S_ButtonMapping.MappingMovement.UP] = mapped[i - 1];
				if (i < mapped.Length - 1) mapping.uiElementsNeighbours[i * 4 + (int)S_ButtonMapping.MappingMovement.DOWN] = mapped[i + 1];
			}
			editor.levelEditorButtonMapping = mapping;
			#endregion

			Bricks(editor, root.transform);
			PuzzleAndCounters(editor, root.transform);
			Files(editor, root.transform);
			ModalWindows(editor, root.transform);
		}

		// The seven shapes; a press opens the menu of the brick kinds under the button (the new brick follows the pointer).
		static void Bricks(S_LevelEditor editor, Transform root)
		{
			GameObject bricks = Kit.Make("Bricks", root);
			editor.brickButtons = new S_GUI_SpriteElement[BrickPrefabs.ShapeCount];
			for (int shape = 0; shape < BrickPrefabs.ShapeCount; shape++)
			{
				// Shape 0 is "A", shape 1 is "B" and so on; the names of the invoked methods
				// follow these letters.
				string letter = ((char)('A' + shape)).ToString();
				// The buttons run from -0.62 in steps of 0.09 of the half width, so the seventh
				// shape sits at -0.08, left of the puzzle list's arrow at 0.02.
				UIButton button = Control<UIButton>("Brick" + letter, bricks.transform, Px(-0.62f + 0.09f * shape), Py(0.88f), 80f, editor, "Brick" + letter + "ButtonPressed");
				Label("Brick" + letter + "Label", button.transform, 0f, 0f, "editorShape" + BrickPrefabs.ShapeNames[shape], 30f);
				editor.brickButtons[shape] = Element(button.gameObject, button);
			}

			GameObject menu = Kit.Make("BrickTypeMenu", bricks.transform, 0f, 0f, -2f);
			S_GUI_SpriteElement menuElement = Element(menu, menu.AddComponent<PackedSprite>());
			menuElement.setLocal = true;
			menuElement.yPosition = -1.4f;
			menu.AddComponent<S_BrickTypesBackground>();
			string[] kinds = { "Normal", "Jelly", "Crumbling", "Exploding", "Voltage", "Moving", "Indestructible" };
			for (int type = 0; type < kinds.Length; type++)
			{
				// taken at the press, a frame later: S_BrickTypesBackground closes the menu at any press but one on its
				// shape button, and the new brick must not take that press for its drop
				UIButton kind = Control<UIButton>(kinds[type] + "Type", menu.transform, 0f, -(30f + 62f * type) * s_unit, 60f, editor, kinds[type] + "BrickTypeSelected");
				// The click area is the box collider, sized apart from the sprite, so both take
				// the same size.
				kind.SetSize(220f * s_unit, 60f * s_unit);
				kind.GetComponent<BoxCollider>().size = new Vector3(220f * s_unit, 60f * s_unit, 1f);
				kind.whenToInvoke = POINTER_INFO.INPUT_EVENT.PRESS;
				kind.delay = Engine.FrameTime;
				Label(kinds[type] + "TypeLabel", kind.transform, 0f, 0f, "editorType" + kinds[type], 24f);
			}
			// Starts hidden.
			menu.SetActive(false);
			editor.contextTypeMenu = menuElement;
		}

		// The puzzle list (its items and arrows) or the arcade kinds, the switch between them, and the destroy count.
		static void PuzzleAndCounters(S_LevelEditor editor, Transform root)
		{
			editor.puzzleBricksPanel = Panel<UIBistateInteractivePanel>("PuzzleBricksPanel", root, 0f, 0f, true);
			Transform puzzle = editor.puzzleBricksPanel.transform;
			Control<UIButton>("PuzzleLeft", puzzle, Px(0.02f), Py(0.88f), 50f, editor, "PuzzleLeftButtonPressed");
			Control<UIButton>("PuzzleRight", puzzle, Px(0.54f), Py(0.88f), 50f, editor, "PuzzleRightButtonPressed");
			// Five items sit between the arrows, from 0.1 to 0.46 of the half width, with the
			// arrows at 0.02 and 0.54.
			editor.listItems = new S_PuzzleBrickListItem[5];
			for (int i = 0; i < editor.listItems.Length; i++) editor.listItems[i] = ListItem("PuzzleItem" + i, puzzle, Px(0.1f + 0.09f * i), Py(0.88f));

			editor.arcadeTypesPanel = Panel<UIBistateInteractivePanel>("ArcadeTypesPanel", root, 0f, 0f, false);
			string[] arcade = { "Normal", "Jelly", "Crumbling", "Explosive", "Voltage" };
			UIStateToggleBtn[] arcadeToggles = new UIStateToggleBtn[arcade.Length];
			for (int i = 0; i < arcade.Length; i++)
			{
				// The states run "On" then "Off", the reverse of the tool buttons.
				arcadeToggles[i] = Toggle(arcade[i] + "Arcade", editor.arcadeTypesPanel.transform, Px(0.1f + 0.09f * i), Py(0.88f), 80f, editor, arcade[i] + "Toggle", "On", "Off");
				// Index 3 is "Explosive" for the toggle and its method, but its label key uses
				// "Exploding", like the brick menu.
				Label(arcade[i] + "ArcadeLabel", arcadeToggles[i].transform, 0f, -55f * s_unit, "editorType" + (i == 3 ? "Exploding" : arcade[i]), 18f);
			}
			editor.normalToggle = arcadeToggles[0];
			editor.jellyToggle = arcadeToggles[1];
			editor.crumblingToggle = arcadeToggles[2];
			editor.explosiveToggle = arcadeToggles[3];
			editor.voltageToggle = arcadeToggles[4];

			editor.modeToggle = Toggle("ModeToggle", root, Px(0.64f), Py(0.88f), 80f, editor, "TogglePanels", "Arcade", "Puzzle");
			Label("ModeLabel", editor.modeToggle.transform, 0f, -55f * s_unit, "editorMode", 18f);

			editor.destroyCounterPanel = Panel<UIPanel>("DestroyCounterPanel", root, Px(0.82f), Py(0.88f), true);
			Transform counter = editor.destroyCounterPanel.transform;
			editor.decreaseDestroyQuantityButton = Control<UIButton>("DestroyMinus", counter, -70f * s_unit, 0f, 50f, editor, "MinusPressedDestroyTimes").gameObject;
			editor.increaseDestroyQuantityButton = Control<UIButton>("DestroyPlus", counter, 70f * s_unit, 0f, 50f, editor, "PlusPressedDestroyTimes").gameObject;
			Label("DestroyMinusLabel", editor.decreaseDestroyQuantityButton.transform, 0f, 0f, "editorMinus", 30f);
			Label("DestroyPlusLabel", editor.increaseDestroyQuantityButton.transform, 0f, 0f, "editorPlus", 30f);
			editor.destroyNumberLabel = Kit.Text("DestroyNumber", counter, 0f, 0f, "0", 36f * s_unit);
			Label("DestroyTitle", counter, 0f, -55f * s_unit, "editorDestroys", 18f);

			// The level's width
			GameObject size = Kit.Make("LevelSize", root, Px(0.9f), Py(0.5f), 0f);
			editor.increaseLevelSizeButton = Control<UIButton>("WidthPlus", size.transform, 0f, 80f * s_unit, 60f, editor, "PlusPressedLevelSize").gameObject;
			editor.decreaseLevelSizeButton = Control<UIButton>("WidthMinus", size.transform, 0f, -80f * s_unit, 60f, editor, "MinusPressedLevelSize").gameObject;
			Label("WidthPlusLabel", editor.increaseLevelSizeButton.transform, 0f, 0f, "editorPlus", 30f);
			Label("WidthMinusLabel", editor.decreaseLevelSizeButton.transform, 0f, 0f, "editorMinus", 30f);
			editor.levelSizeTexMesh = Kit.Text("LevelWidth", size.transform, 0f, 0f, "15", 36f * s_unit);
			Label("WidthTitle", size.transform, 0f, 140f * s_unit, "editorWidth", 22f);
		}

		// An item of the puzzle list: the kind and shape of a brick and how many; a press opens its - and + buttons.
		static S_PuzzleBrickListItem ListItem(string name, Transform parent, float x, float y)
		{
			UIButton main = Control<UIButton>(name, parent, x, y, 80f, null, "MainPressed");
			S_PuzzleBrickListItem item = main.gameObject.AddComponent<S_PuzzleBrickListItem>();
			// Control was given no target, since the item's methods exist only once the item is
			// added.
			main.scriptWithMethodToInvoke = item;
			item.puzzleItemCollider = main.GetComponent<BoxCollider>();
			item.typeSprite = Kit.Make("Type", main.transform, 0f, 0f, -0.2f).AddComponent<PackedSprite>();
			// Same order as the kinds of the brick menu.
			item.typeSprite.animations = new string[] { "normal", "jelly", "crumbling", "exploding", "voltage", "moving", "indestructible" };
			item.shapeSprite = Kit.Make("Shape", main.transform, 0f, 0f, -0.4f).AddComponent<PackedSprite>();
			// Plain shape names fill 0 to ShapeCount - 1 and the "Over" ones follow them. The 14
			// entries hold both only while ShapeCount is at most 7.
			item.shapeSprite.animations = new string[14];
			for (int i = 0; i < BrickPrefabs.ShapeCount; i++)
			{
				item.shapeSprite.animations[i] = BrickPrefabs.ShapeNames[i];
				item.shapeSprite.animations[i + BrickPrefabs.ShapeCount] = BrickPrefabs.ShapeNames[i] + "Over";
			}
			item.quantityText = Kit.Text("Quantity", main.transform, 0f, -55f * s_unit, "", 26f * s_unit);
			item.plusMinusMenu = Kit.Make("PlusMinus", main.transform, 0f, -120f * s_unit, -1f);
			Label("MinusLabel", Control<UIButton>("Minus", item.plusMinusMenu.transform, -28f * s_unit, 0f, 50f, item, "MinusPressed").transform, 0f, 0f, "editorMinus", 30f);
			Label("PlusLabel", Control<UIButton>("Plus", item.plusMinusMenu.transform, 28f * s_unit, 0f, 50f, item, "PlusPressed").transform, 0f, 0f, "editorPlus", 30f);
			return item;
		}

		// Save, test play, clear all, help, back to the menu, quit the game.
		static void Files(S_LevelEditor editor, Transform root)
		{
			GameObject files = Kit.Make("FileButtons", root);
			string[,] buttons = {
				{ "Save", "PresentSaveWindow" }, { "Play", "PresentPlayWindow" }, { "ClearAll", "PresentClearAllWindow" },
				{ "Info", "PresentInfoWindow" }, { "QuitToMenu", "PresentQuitToMenuWindow" }, { "QuitGame", "PresentQuitGameWindow" },
			};
			for (int i = 0; i < buttons.GetLength(0); i++)
			{
				// One column at 0.9 of the half width, going down from 0.15 in steps of 0.15 to
				// -0.6 for the sixth; the width controls sit above it at 0.5.
				UIButton button = Control<UIButton>(buttons[i, 0] + "Button", files.transform, Px(0.9f), Py(0.15f - 0.15f * i), 80f, editor, buttons[i, 1]);
				button.SetSize(160f * s_unit, 80f * s_unit);
				button.GetComponent<BoxCollider>().size = new Vector3(160f * s_unit, 80f * s_unit, 1f);
				Label(buttons[i, 0] + "Label", button.transform, 0f, 0f, "editor" + buttons[i, 0], 24f);
			}
		}

		// The dimmed background and the windows over it. They are made on the layer of GUI being set up; the editor moves
		// them to the GUI layer (S_LevelEditor.MoveModalWindowsToGUILayer).
		static void ModalWindows(S_LevelEditor editor, Transform root)
		{
			GameObject windows = Kit.Layer(Kit.Make("ModalWindows", root, 0f, 0f, -20f), "GUIInit");
			editor.modalWindowsRoot = windows.transform;

			editor.fadePanel = Panel<UIBistateInteractivePanel>("FadePanel", windows.transform, 0f, 0f, false);
			// Twice the half sizes, so the dimming quad covers the whole screen.
			Kit.Quad(editor.fadePanel.gameObject, 2f * s_halfWidth, 2f * s_halfHeight).sharedMaterial = Kit.Material(new Color(0f, 0f, 0f, 0.6f));
			// A collider as large as the screen takes the clicks on the dimmed area.
			editor.fadePanel.gameObject.AddComponent<BoxCollider>().size = new Vector3(2f * s_halfWidth, 2f * s_halfHeight, 1f);

			editor.infoWindow = Window("InfoWindow", windows.transform, "editorInfoText", editor, "OK", "CancelButtonPressedFromAnyWindow");
			editor.quitWindow = Window("QuitWindow", windows.transform, "editorQuitText", editor,
				"OK", "OkButtonPressedFromQuitToMenuWindow", "Save", "SaveButtonPressedFromQuitWindow", "Cancel", "CancelButtonPressedFromAnyWindow");
			editor.saveWindow = Window("SaveWindow", windows.transform, "editorSaveText", editor,
				"Save", "SaveButtonPressedFromSaveWindow", "Cancel", "CancelButtonPressedFromAnyWindow");
			GameObject field = Kit.Make("LevelNameField", editor.saveWindow.transform, 0f, 30f * s_unit, -1f);
			editor.levelNameTextField = field.AddComponent<UITextField>();
			editor.levelNameTextField.SetSize(600f * s_unit, 70f * s_unit);
			// Level names are cut at 30 characters.
			editor.levelNameTextField.maxLength = 30;
			field.AddComponent<BoxCollider>().size = new Vector3(600f * s_unit, 70f * s_unit, 1f);
			// With no text key, the text starts empty for the editor to fill.
			editor.warningsWindow = Window("WarningsWindow", windows.transform, "", editor, "OK", "OkButtonPressedFromUniversalWarningWindow");
			// Found by name, because Window names its text after the window plus "Text".
			editor.warningsTextMesh = editor.warningsWindow.transform.Find("WarningsWindowText").GetComponent<TextMesh>();
			editor.warningClearAllWindow = Window("ClearAllWindow", windows.transform, "editorClearAllText", editor,
				"OK", "OkButtonPressedFromClearAllWindow", "Cancel", "CancelButtonPressedFromAnyWindow");
			editor.quitAndSaveWindow = Window("QuitGameWindow", windows.transform, "editorQuitGameText", editor,
				"OK", "OkButtonPressedFromQuitGameWindow", "Save", "SaveButtonPressedFromQuitWindow", "Cancel", "CancelButtonPressedFromAnyWindow");
			editor.warningOverWriteSave = Window("OverwriteWindow", windows.transform, "editorOverwriteText", editor,
				"OK", "OkButtonPressedFromOverwriteWarningWindow", "Cancel", "CancelPressedFromOverwriteWarningWindow");
		}

		// A window: its text and its buttons (label key, method) in a row under it.
		static UIPanel Window(string name, Transform parent, string textKey, S_LevelEditor editor, params string[] buttons)
		{
			UIPanel window = Panel<UIPanel>(name, parent, 0f, 0f, false);
			// A z of -5 puts every window in front of the fade panel at 0.
			window.transform.localPosition = new Vector3(0f, 0f, -5f);
			Kit.Quad(window.gameObject, 900f * s_unit, 450f * s_unit).sharedMaterial = Kit.Material(new Color(0.2f, 0.2f, 0.25f));
			window.gameObject.AddComponent<BoxCollider>().size = new Vector3(900f * s_unit, 450f * s_unit, 1f);
			TextMesh text = textKey.Length > 0 ? Label(name + "Text", window.transform, 0f, 130f * s_unit, textKey, 30f)
				: Kit.Text(name + "Text", window.transform, 0f, 130f * s_unit, "", 30f * s_unit);
			// Either kind of text ends at z -1, in front of the window quad.
			text.transform.localPosition = new Vector3(0f, 130f * s_unit, -1f);
			// The buttons come in pairs of label key and method; an odd last entry is ignored.
			int count = buttons.Length / 2;
			for (int i = 0; i < count; i++)
			{
				// Centred on the window, 260 pixels apart: with three buttons x is -260, 0 and
				// 260; with two, -130 and 130; with one, 0 (pixels of a 1080 pixel high screen).
				float x = (i - (count - 1) / 2f) * 260f * s_unit;
				UIButton button = Control<UIButton>(name + buttons[2 * i], window.transform, x, -140f * s_unit, 80f, editor, buttons[2 * i + 1]);
				button.SetSize(220f * s_unit, 80f * s_unit);
				button.GetComponent<BoxCollider>().size = new Vector3(220f * s_unit, 80f * s_unit, 1f);
				// Placed again to bring the button to z -1, in front of the window quad.
				button.transform.localPosition = new Vector3(x, -140f * s_unit, -1f);
				Label(name + buttons[2 * i] + "Label", button.transform, 0f, 0f, "editor" + buttons[2 * i], 28f);
			}
			return window;
		}
		#endregion

		#region ELEMENTS
		/// <summary>
		/// Fractions of the half screen from the centre: on a 1920 pixel wide screen Px(-0.9) is
		/// -864 pixels and Px(1) is the right edge.
		/// </summary>
		static float Px(float x) { return x * s_halfWidth; }
		static float Py(float y) { return y * s_halfHeight; }

		static T Panel<T>(string name, Transform parent, float x, float y, bool shown) where T : UIPanelBase
		{
			GameObject go = Kit.Make(name, parent, x, y, 0f);
			T panel = go.AddComponent<T>();
			go.SetActive(shown);
			return panel;
		}

		// An EZ GUI control of that size (pixels of a 1080 high screen) that calls the target's method.
		static T Control<T>(string name, Transform parent, float x, float y, float size, MonoBehaviour target, string method) where T : AutoSpriteControlBase
		{
			// Width and height both get size x s_unit; wider buttons call SetSize afterwards.
			return Kit.Control<T>(name, parent, x, y, size * s_unit, size * s_unit, target, method);
		}

		static UIStateToggleBtn Toggle(string name, Transform parent, float x, float y, float size, MonoBehaviour target, string method, params string[] states)
		{
			UIStateToggleBtn toggle = Control<UIStateToggleBtn>(name, parent, x, y, size, target, method);
			toggle.states = states;
			return toggle;
		}

		// The sprite element the editor places the brick kinds menu by (the control's own size; placed by the code only).
		static S_GUI_SpriteElement Element(GameObject go, SpriteRoot sprite)
		{
			S_GUI_SpriteElement element = go.AddComponent<S_GUI_SpriteElement>();
			element.elementTransform = go.transform;
			element.sprite = sprite;
			element.scaleType = S_GUI_Element.GUIScaleType.NOT_SCALE;
			element.dontSetPosition = true;
			return element;
		}

		// A text in the current language (S_GUI_TextMeshElement sets and sizes it at its start).
		static TextMesh Label(string name, Transform parent, float x, float y, string key, float size, TextAnchor anchor = TextAnchor.MiddleCenter)
		{
			// The first size scales with the screen, the second does not: 30 gives 30 x s_unit and
			// 50.
			return Kit.Label(name, parent, x, y, -0.5f, key, size * s_unit, size * 1800f / 1080f, anchor).textMesh;
		}
		#endregion
	}
}
