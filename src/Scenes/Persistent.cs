// The objects the game keeps across scenes (DontDestroyOnLoad singletons that no code creates): the level loader with
// its loading panel, particles, tip label and the premade levels; the menu's GUI camera; the video, save and stats,
// tooltip, cursor, input and link managers. Every scene that needs them builds them, each only if it isn't there yet.
using UnityEngine;

namespace Scenes
{
	public static class Persistent
	{
		// the GUI camera's z (GlobalVariables); the menu is 5 in front of it, the panels and cursor nearer
		public const float CameraZ = -100f;

		public static void Build()
		{
			if (S_GUICamera_MouseCraft.instance() == null) GUICamera();
			if (S_LevelLoader.instance() == null) LevelLoader();
			if (S_VideoManager.instance() == null) Kit.Make("VideoManager").AddComponent<S_VideoManager>();
			if (S_SaveManager.instance == null)
			{
				GameObject save = Kit.Make("SaveManager");
				save.AddComponent<S_SaveManager>();
				save.AddComponent<S_StatsManager>();
			}
			if (S_TooltipManager.instance() == null) TooltipManager();
			// (one made on demand, with no cursor objects, gives way to this one)
			S_CursorManager cursor = Object.FindObjectOfType<S_CursorManager>();
			if (cursor == null || cursor.cursorObjects.Length == 0) CursorManager();
			if (Object.FindObjectOfType<S_InputManager>() == null) Kit.Make("InputManager").AddComponent<S_InputManager>();
			if (S_OpenLink_Manager.instance == null) Kit.Make("OpenLinkManager").AddComponent<S_OpenLink_Manager>();
		}

		#region GUI CAMERA
		// The GUI camera of the globals (S_GUIManager.guiCamera) is the menu's: the menu and the videos go under it. Made
		// after the launch, it sizes the camera for the resolution chosen.
		static void GUICamera()
		{
			Camera camera = S_GUIManager.instance().guiCamera;
			S_GUICamera_MouseCraft gui = camera.gameObject.AddComponent<S_GUICamera_MouseCraft>();
			gui.orthoCamera = camera;
			Kit.Set(gui, "p_thisTransform", camera.transform);
		}
		#endregion

		#region LEVEL LOADER
		// The loading panel waits off screen on the right; its transitions slide it to the middle and back.
		static void LevelLoader()
		{
			GameObject root = Kit.Layer(Kit.Make("LevelLoader"), "GUI");
			S_LevelLoader loader = root.AddComponent<S_LevelLoader>();

			GameObject panelObject = Kit.Make("LoadingPanel", root.transform, 3000f, 0f, CameraZ + 1.5f);
			Kit.Quad(panelObject, 2880f, 1800f).sharedMaterial = Kit.Material(new Color(0f, 0f, 0f, 0f));
			UIBistateInteractivePanel panel = panelObject.AddComponent<UIBistateInteractivePanel>();
			foreach (UIPanelManager.SHOW_MODE mode in new[] { UIPanelManager.SHOW_MODE.BRING_IN, UIPanelManager.SHOW_MODE.DISMISS })
			{
				EZTransition transition = panel.GetTransition(mode);
				transition.animationTypes = new EZAnimation.ANIM_TYPE[] { EZAnimation.ANIM_TYPE.Translate };
				transition.animParams[0].duration = 0.5f;
			}
			loader.loadingPanel = panel;
			loader.loadingParticles = Kit.Make("LoadingParticles", panelObject.transform, 0f, 0f, -0.5f).AddComponent<ParticleSystem>();
			loader.tipTextMesh = Kit.Text("Tip", panelObject.transform, 0f, -400f, "", 20f);
			loader.tipTextMesh.renderer.enabled = false;
			panelObject.SetActive(false);

			// 20 levels a lab: index level + lab * 20; null where the level file isn't there
			TextAsset[] levels = new TextAsset[80];
			for (int lab = 0; lab < 4; lab++)
				for (int level = 0; level < 20; level++)
					levels[level + lab * 20] = Resources.Load("Levels/lab" + (lab + 1) + "_" + (level + 1).ToString("00"), typeof(TextAsset)) as TextAsset;
			Kit.Set(loader, "p_puzzleXmls", levels);
		}
		#endregion

		#region TOOLTIP
		// The bubble (placed by the manager over the control) with its label inside.
		static void TooltipManager()
		{
			GameObject root = Kit.Layer(Kit.Make("TooltipManager"), "GUI");
			S_TooltipManager manager = root.AddComponent<S_TooltipManager>();

			GameObject bubble = Kit.Make("TooltipBubble", root.transform, 0f, 0f, CameraZ + 2f);
			manager.tooltipRenderer = bubble.AddComponent<MeshRenderer>();
			SimpleSprite sprite = bubble.AddComponent<SimpleSprite>();
			manager.tooltipSprite = bubble.AddComponent<S_GUI_SpriteElement>();
			manager.tooltipSprite.sprite = sprite;
			manager.tooltipSprite.elementTransform = bubble.transform;
			manager.tooltipSprite.basicWidth = 600f;
			manager.tooltipSprite.basicHeight = 150f;

			TextMesh label = Kit.Text("TooltipLabel", bubble.transform, 0f, 0f, "", 1f);
			label.transform.localPosition = new Vector3(0f, 0f, -0.5f);
			manager.tooltipLabelRenderer = label.renderer;
			manager.tooltipTextMesh = label.gameObject.AddComponent<S_GUI_TextMeshElement>();
			manager.tooltipTextMesh.textMesh = label;
			manager.tooltipTextMesh.elementTransform = label.transform;
			manager.tooltipTextMesh.basicCharacterSize = 30f;
			manager.tooltipTextMesh.setLocal = true;
			manager.tooltipTextMesh.parentSprite = sprite;
		}
		#endregion

		#region CURSOR
		// A cursor object for each cursor type, drawn by the GUI camera in front of everything.
		static void CursorManager()
		{
			GameObject root = Kit.Layer(Kit.Make("CursorManager"), "GUI");
			S_CursorManager manager = root.AddComponent<S_CursorManager>();
			manager.cursorCamera = S_GUIManager.instance().guiCamera;
			string[] types = System.Enum.GetNames(typeof(S_CursorManager.CursorType));
			manager.cursorObjects = new GameObject[types.Length];
			for (int i = 0; i < types.Length; i++)
			{
				GameObject cursor = Kit.Make("Cursor_" + types[i], root.transform);
				Kit.Quad(cursor, 48f, 48f);
				cursor.SetActive(false);
				manager.cursorObjects[i] = cursor;
			}
		}
		#endregion
	}
}
