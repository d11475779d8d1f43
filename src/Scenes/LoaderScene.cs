// The launcher scene (build index 0), built in code: the settings, the launcher (S_Loader) with its rows of value
// labels and arrow buttons and the Launch button, the localization, the globals and the audio.
using UnityEngine;

namespace Scenes
{
	public static class LoaderScene
	{
		// Each row of the launcher: its title key, the S_Loader fields of its value label, title and arrows, and the
		// names its arrow methods share (GoLeft<name> / GoRight<name>).
		static readonly string[,] Rows = {
			{ "loaderLanguage", "languageNameTextMesh", "languageTitleTextMesh", "languageLeftButton", "languageRightButton", "Languages" },
			{ "loaderResolution", "resolutionRatioTextMesh", "resolutionTitleTextMesh", "resolutionLeftButton", "resolutionRightButton", "Resolutions" },
			{ "loaderScreen", "screenModeTextMesh", "screenTitleTextMesh", "screenLeftButton", "screenRightButton", "Screen" },
			{ "loaderQuality", "qualityModeTextMesh", "qualityTitleTextMesh", "qualityLeftButton", "qualityRightButton", "Quality" },
			{ "loaderVSync", "vSyncModeTextMesh", "vSyncTitleTextMesh", "vSyncLeftButton", "vSyncRightButton", "VSync" },
			{ "loaderAntiAliasing", "antiAliasingModeTextMesh", "antiAliasingTitleTextMesh", "antiAliasingLeftButton", "antiAliasingRightButton", "AA" },
			{ "loaderTextures", "textureResTextMesh", "textureResTitleTextMesh", "texturesLeftButton", "texturesRightButton", "Textures" },
			{ "loaderEffects", "effectsTextMesh", "effectsTitleTextMesh", "effectsLeftButton", "effectsRightButton", "Effects" },
		};

		public static void Build()
		{
			#region SETTINGS
			// First, so that the window is 700x600 before the GUI camera takes its size.
			S_Settings settings = Kit.Make("Settings").AddComponent<S_Settings>();
			Object.Instantiate(Resources.Load(GlobalsPrefab.ResourceName, typeof(GameObject)));
			settings.menuGUIPrefab = MenuPrefab.Build();
			#endregion

			#region LOCALS
			S_Locals locals = new GameObject("Locals").AddComponent<S_Locals>();
			locals.localsFile = Resources.Load("Locals", typeof(TextAsset)) as TextAsset;
			locals.languageKeys = new string[] { "eng", "pl" };
			locals.languageNames = new string[] { "English", "Polski" };
			locals.langaugeFontModificator = new float[] { 1f, 1f };
			locals.langaugeTutorialScreenModificator = new float[] { 1f, 1f };
			#endregion

			AudioTable.Build();

			#region LAUNCHER
			GameObject root = Kit.Layer(Kit.Make("Loader", null, 0f, 0f, 10f), "GUI");
			S_Loader loader = root.AddComponent<S_Loader>();
			root.AddComponent<AudioSource>();
			Kit.Set(loader, "settingsScript", settings);
			settings.loaderScript = loader;

			for (int row = 0; row < Rows.GetLength(0); row++)
			{
				float y = 200f - row * 50f;
				string name = Rows[row, 5];
				Kit.Set(loader, Rows[row, 2], Title(root.transform, name + "Title", Rows[row, 0], y / 300f));
				Kit.Set(loader, Rows[row, 1], Kit.Text(name + "Value", root.transform, 130f, y, "", 0.5f));
				Kit.Set(loader, Rows[row, 3], Kit.Button(name + "Left", root.transform, 20f, y, 30f, 30f, loader, "GoLeft" + name).gameObject);
				Kit.Set(loader, Rows[row, 4], Kit.Button(name + "Right", root.transform, 240f, y, 30f, 30f, loader, "GoRight" + name).gameObject);
			}
			UIButton launch = Kit.Button("Launch", root.transform, 0f, -230f, 160f, 40f, loader, "Launch");
			Title(launch.transform, "LaunchLabel", "loaderLaunch", -230f / 300f);
			#endregion
		}

		// A localized title: the element places it (xPosition/yPosition are fractions of half the screen) and scales it.
		static TextMesh Title(Transform parent, string name, string key, float yPosition)
		{
			S_GUI_TextMeshElement element = Kit.Label(name, parent, 0f, 0f, 0f, key, 0.5f, 1.5f);
			element.dontSetPosition = false;
			element.xPosition = parent.name == "Launch" ? 0f : -0.55f;
			element.yPosition = yPosition;
			return element.textMesh;
		}
	}
}
