// The world map scene ("mapa"), built in code: S_MapManager with the main camera over the desk of 4 lab pages
// (S_WorldMap: 20 cog places, the "to do" sticker with its checkboxes), the map features (S_MapFeature) and the pig, the
// cog prefabs per CogType, and the map's GUI under the secondary camera (its own, far from the persistent GUI camera's
// view): the world arrows, the lab indicators (S_MapSpriteIndicator), the menu button, the anima counter, the blueprint
// panel, the fade panel and the beta note.
using UnityEngine;

namespace Scenes
{
	public static class MapScene
	{
		const float LabSpacing = 40f;	// the lab pages lie side by side on the desk
		static readonly Vector3 GuiOrigin = new Vector3(0f, 3000f, 0f);
		static readonly int[] AnimaNeeded = { 0, 1, 45, 75 };

		// The features on the map, in the order they unlock (S_MapManager stops at the first locked one): the wiki key of
		// the title (+"Desc" for the text), the lab and the level (0-based) whose win unlocks it.
		static readonly (string key, int lab, int level)[] Features = {
			("wikiBrick", 0, 0), ("wikiAnima", 0, 2), ("wikiWater", 1, 0), ("wikiCrumbling", 1, 5),
			("wikiVoltage", 2, 0), ("wikiRat", 2, 5), ("wikiExploding", 3, 0), ("wikiAcid", 3, 5),
		};

		public static void Build()
		{
			GameObject root = Kit.Make("Map");
			GameObject managerObject = Kit.Make("MapManager", root.transform);
			S_MapManager manager = managerObject.AddComponent<S_MapManager>();

			#region CAMERAS
			Camera main = Kit.Camera("MainCamera", root.transform, false, 60f, new string[] { "Default" }, 0f);
			main.gameObject.tag = "MainCamera";
			manager.mainCamera = main;
			manager.cameraWorldPositions = new Vector3[4];
			for (int lab = 0; lab < 4; lab++) manager.cameraWorldPositions[lab] = new Vector3(lab * LabSpacing, 0f, -25f);
			main.transform.position = manager.cameraWorldPositions[0];

			GameObject gui = Kit.Layer(Kit.Make("MapGUI", root.transform, GuiOrigin), "GUI");
			Camera secondary = Kit.Camera("SecondaryCamera", gui.transform, true, 300f, new string[] { "GUI" }, 5f);
			secondary.clearFlags = CameraClearFlags.Depth;
			secondary.transform.localPosition = new Vector3(0f, 0f, -100f);
			manager.secondaryCamera = secondary;
			#endregion

			#region PREFABS
			using (Kit.Prefabs())
			{
				Kit.Set(manager, "cogGold", Cog("CogGold", new Color(1f, 0.84f, 0f)));
				Kit.Set(manager, "cogSilver", Cog("CogSilver", new Color(0.75f, 0.75f, 0.75f)));
				Kit.Set(manager, "cogBrown", Cog("CogBrown", new Color(0.55f, 0.35f, 0.17f)));
				Kit.Set(manager, "cogNew", Cog("CogNew", new Color(0.6f, 0.8f, 1f)));
			}
			#endregion

			#region LABS
			manager.worldMaps = new S_WorldMap[4];
			for (int lab = 0; lab < 4; lab++) manager.worldMaps[lab] = Lab(root.transform, lab);

			manager.mapFeatureScripts = new S_MapFeature[Features.Length];
			int[] perLab = new int[4];
			for (int i = 0; i < Features.Length; i++)
				manager.mapFeatureScripts[i] = Feature(manager.worldMaps[Features[i].lab].transform, i, perLab[Features[i].lab]++);

			GameObject pig = Kit.Make("Pig", manager.worldMaps[0].transform, -18f, 9f, -0.5f);
			Kit.Quad(pig, 3f, 2f).sharedMaterial = Kit.Material(new Color(1f, 0.6f, 0.7f));
			manager.pigRenderer = pig;
			#endregion

			#region GUI
			UIBistateInteractivePanel panel = Kit.Make("GUIPanel", gui.transform).AddComponent<UIBistateInteractivePanel>();
			manager.guiPanel = panel;

			UIButton menu = Kit.Button("MenuButton", panel.transform, -430f, 255f, 160f, 50f, manager, "ReturnToMainMenu");
			SpriteElement(menu);
			Label("MenuLabel", menu.transform, 0f, 0f, "mapMenu", 24f);

			manager.previousWorldBtn = Kit.Button("PreviousWorld", panel.transform, -490f, 0f, 60f, 80f, manager, "PreviousWorld");
			manager.previousWorldSpriteScript = SpriteElement(manager.previousWorldBtn);
			manager.nextWorldBtn = Kit.Button("NextWorld", panel.transform, 490f, 0f, 60f, 80f, manager, "NextWorldFromButton");
			manager.nextWorldSpriteScript = SpriteElement(manager.nextWorldBtn);

			manager.worldSpriteIndicators = new PackedSprite[4];
			for (int lab = 0; lab < 4; lab++)
			{
				GameObject go = Kit.Make("Lab" + (lab + 1) + "Indicator", panel.transform, -90f + lab * 60f, -255f, 0f);
				PackedSprite sprite = go.AddComponent<PackedSprite>();
				sprite.SetSize(40f, 40f);
				sprite.animations = new string[] { "Idle", "Active" };
				go.AddComponent<BoxCollider>().size = new Vector3(40f, 40f, 1f);
				go.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
				S_MapSpriteIndicator indicator = go.AddComponent<S_MapSpriteIndicator>();
				indicator.worldIndex = lab;
				indicator.mapManagerScript = manager;
				Kit.Text("Number", go.transform, 0f, 0f, (lab + 1).ToString(), 20f);
				manager.worldSpriteIndicators[lab] = sprite;
			}

			// outside the panel: the manager shows and hides it with the GUI itself
			GameObject anima = Kit.Make("AnimaIcon", gui.transform, 430f, 255f, 0f);
			Kit.Quad(anima, 40f, 40f).sharedMaterial = Kit.Material(new Color(0.5f, 0.9f, 1f));
			manager.animaCounter = Kit.Text("AnimaCounter", gui.transform, 480f, 255f, "0", 30f);

			S_ButtonMappingMap mapping = managerObject.AddComponent<S_ButtonMappingMap>();
			mapping.thisMapping = S_ButtonMapping.MappingType.MAP;
			// the menu button above the cogs, the arrows below them; the cog links (3, 6, 10) are set when cogs are shown
			Mapping(mapping, new Transform[] { menu.transform, manager.previousWorldBtn.transform, manager.nextWorldBtn.transform },
				null, null, null, null,
				null, manager.nextWorldBtn.transform, null, null,
				manager.previousWorldBtn.transform, null, null, null);
			manager.mapUIMapping = mapping;
			#endregion

			#region BLUEPRINT
			GameObject bluePrint = Kit.Make("BluePrint", gui.transform, 0f, 0f, -10f);
			Kit.Quad(bluePrint, 700f, 450f).sharedMaterial = Kit.Material(new Color(0.2f, 0.35f, 0.8f));
			Kit.Set(manager, "featureBluePrint", bluePrint.GetComponent<MeshRenderer>());
			GameObject question = Kit.Make("QuestionMark", bluePrint.transform, 0f, 40f, -1f);
			MeshRenderer questionRenderer = Kit.Quad(question, 120f, 120f);
			questionRenderer.enabled = false;
			Kit.Set(manager, "questionMark", questionRenderer);
			Kit.Set(manager, "featureBluePrintTitleLabel", Kit.Text("BluePrintTitle", bluePrint.transform, 0f, 170f, "", 30f));
			Kit.Set(manager, "featureBluePrintDescLabel", Kit.Text("BluePrintDesc", bluePrint.transform, 0f, -140f, "", 18f));
			UIButton close = Kit.Button("BluePrintClose", bluePrint.transform, 320f, 195f, 120f, 120f, manager, "StartHideBluePrint");
			close.transform.localScale = Vector3.zero;
			Kit.Set(manager, "hideFeatureBluePrintButton", close.transform);
			S_ButtonMapping bluePrintMapping = bluePrint.AddComponent<S_ButtonMapping>();
			bluePrintMapping.thisMapping = S_ButtonMapping.MappingType.BLUE_PRINT;
			Mapping(bluePrintMapping, new Transform[] { close.transform }, null, null, null, null);
			manager.bluePrintUIMapping = bluePrintMapping;
			#endregion

			#region PANELS
			// black over the map at the start (the manager fades it out), behind the blueprint while it shows: it takes the
			// clicks meant for what is behind it
			GameObject fade = Kit.Make("FadePanel", gui.transform, 0f, 0f, -5f);
			manager.fadePanel = fade.AddComponent<UIPanel>();
			Durations(manager.fadePanel, 0.5f);
			Kit.Quad(fade, 1100f, 620f).sharedMaterial = Kit.Material(Color.black);
			fade.AddComponent<BoxCollider>().size = new Vector3(1100f, 620f, 1f);

			GameObject beta = Kit.Make("BetaNotification", gui.transform, 0f, 0f, -20f);
			manager.betaNotificationPanel = beta.AddComponent<UIPanel>();
			Kit.Quad(beta, 600f, 240f);
			Label("BetaNotificationText", beta.transform, 0f, 40f, "mapBetaNotification", 20f);
			UIButton ok = Kit.Button("BetaNotificationClose", beta.transform, 0f, -70f, 120f, 50f, manager, "HideBetaNotification");
			Kit.Text("OK", ok.transform, 0f, 0f, "OK", 24f);
			beta.SetActive(false);
			#endregion
		}

		#region LABS
		// A lab page: its title, 20 cog places (5 a row), the sticker with its checkboxes that covers it while it is locked.
		static S_WorldMap Lab(Transform parent, int lab)
		{
			GameObject page = Kit.Make("Lab" + (lab + 1), parent, lab * LabSpacing, 0f, 0f);
			Kit.Quad(page, 36f, 28f).sharedMaterial = Kit.Material(new Color(0.9f, 0.85f, 0.7f));
			S_WorldMap map = page.AddComponent<S_WorldMap>();
			map.animaNeededToUnlock = AnimaNeeded[lab];
			Label("Title", page.transform, 0f, 11f, "mapLab" + (lab + 1), 1.2f);

			map.cogPositions = new Transform[20];
			for (int level = 0; level < 20; level++)
				map.cogPositions[level] = Kit.Make("Level" + (level + 1), page.transform, -12f + level % 5 * 6f, 6.5f - level / 5 * 4.5f, -0.5f).transform;

			GameObject sticker = Kit.Make("ToDoSticker", page.transform, 0f, 0f, -1f);
			Kit.Quad(sticker, 24f, 12f).sharedMaterial = Kit.Material(new Color(1f, 0.95f, 0.4f));
			Label("ToDo", sticker.transform, 0f, 4f, "mapToDo", 1f);
			Label("PreviousLabCompleted", sticker.transform, 1f, 0.5f, "mapPreviousLabCompleted", 0.8f);
			Label("AnimaNeeded", sticker.transform, 0f, -3f, "mapAnimaNeeded", 0.8f);
			map.animaNeededLabel = Kit.Text("AnimaNeededCount", sticker.transform, 7f, -3f, "", 0.8f);
			map.previousWorldCompletedCheckmark = Kit.Text("PreviousLabCompletedCheck", sticker.transform, -10f, 0.5f, "✓", 1f).transform;
			map.animaCollectedCheckmark = Kit.Text("AnimaCollectedCheck", sticker.transform, -10f, -3f, "✓", 1f).transform;
			map.previousWorldCompletedCheckmark.gameObject.SetActive(false);
			map.animaCollectedCheckmark.gameObject.SetActive(false);
			map.toDoSticker = sticker;
			return map;
		}

		// A cog prefab: the spinning wheel in its colour and the level number; the collider takes the click.
		static GameObject Cog(string name, Color color)
		{
			GameObject cog = Kit.Make(name);
			S_Cog script = cog.AddComponent<S_Cog>();
			cog.AddComponent<BoxCollider>().size = new Vector3(3f, 3f, 1f);
			GameObject wheel = Kit.Make("Wheel", cog.transform);
			Kit.Quad(wheel, 3f, 3f).sharedMaterial = Kit.Material(color);
			script.levelLabel = Kit.Text("LevelLabel", cog.transform, 0f, 0f, "", 0.8f);
			script.levelLabel.transform.localPosition = new Vector3(0f, 0f, -0.1f);
			Kit.Set(script, "p_thisTransform", cog.transform);
			Kit.Set(script, "p_rotatingTransform", wheel.transform);
			return cog;
		}

		// A feature at the bottom of its lab page: as unlocked, covered while locked, with the pig before the first win;
		// its blueprint shows a model of it.
		static S_MapFeature Feature(Transform page, int index, int slot)
		{
			string key = Features[index].key;
			string name = key.Substring(4);
			GameObject go = Kit.Make("Feature" + name, page, slot == 0 ? -9f : 9f, -11f, -0.5f);
			go.AddComponent<BoxCollider>().size = new Vector3(5f, 3f, 1f);
			S_MapFeature feature = go.AddComponent<S_MapFeature>();
			feature.unlockAfterLevel = Features[index].lab * 20 + Features[index].level;
			feature.titleKey = key;
			feature.descKey = key + "Desc";
			feature.unlockedObject = Kit.Make("Unlocked", go.transform);
			Kit.Quad(feature.unlockedObject, 5f, 3f).sharedMaterial = Kit.Material(new Color(0.3f, 0.6f, 0.3f));
			feature.lockedObject = Kit.Make("Locked", go.transform);
			Kit.Quad(feature.lockedObject, 5f, 3f).sharedMaterial = Kit.Material(Color.gray);
			feature.pigObject = Kit.Make("Pig", go.transform, 0f, 0f, -0.1f);
			Kit.Quad(feature.pigObject, 2f, 2f).sharedMaterial = Kit.Material(new Color(1f, 0.6f, 0.7f));
			feature.unlockedObject.SetActive(false);
			feature.pigObject.SetActive(false);
			using (Kit.Prefabs())
			{
				GameObject model = Kit.Layer(Kit.Make(name + "Model"), "GUI");
				Kit.Quad(model, 100f, 100f);
				feature.featurePrefab = model;
			}
			return feature;
		}
		#endregion

		#region GUI
		// A localized label: the element scales it and sets its text, in place.
		static TextMesh Label(string name, Transform parent, float x, float y, string key, float size)
		{
			return Kit.Label(name, parent, x, y, 0f, key, size, size).textMesh;
		}

		// The sprite element of a button (the map waits until the arrows' elements are initiated to hide them); its click sound.
		static S_GUI_SpriteElement SpriteElement(UIButton button)
		{
			S_GUI_SpriteElement element = button.gameObject.AddComponent<S_GUI_SpriteElement>();
			element.elementTransform = button.transform;
			element.sprite = button;
			element.buttonBase = button;
			element.invokeSoundId = "ButtonClick";
			element.dontSetPosition = true;
			element.scaleType = S_GUI_Element.GUIScaleType.SCALE_BY_WIDTH;
			return element;
		}

		// Keyboard/pad navigation: the elements and their neighbours (left, right, up, down for each element).
		static void Mapping(S_ButtonMapping mapping, Transform[] elements, params Transform[] neighbours)
		{
			mapping.uiElements = elements;
			mapping.uiElementsNeighbours = neighbours;
			mapping.secondaryUIElementsNeighbours = new Transform[neighbours.Length];
			mapping.thirdlyUIElementsNeighbours = new Transform[neighbours.Length];
			mapping.isSlider = new bool[elements.Length];
		}

		static void Durations(UIPanelBase panel, float duration)
		{
			foreach (UIPanelManager.SHOW_MODE mode in new[] { UIPanelManager.SHOW_MODE.BringInForward, UIPanelManager.SHOW_MODE.BringInBack, UIPanelManager.SHOW_MODE.DismissForward, UIPanelManager.SHOW_MODE.DismissBack })
				panel.GetTransition(mode).animParams[0].duration = duration;
		}
		#endregion
	}
}
