// The project settings (Unity kept them in ProjectSettings/*.asset): layer names, input buttons and axes, quality
// level names and the display's resolutions, handed to the engine stand-in by the start. Tags are free names here
// (the game uses GLOBALS, mouse and MainCamera).
using UnityEngine;

namespace Scenes
{
	public static class ProjectSettings
	{
		public static readonly string[] Layers = new string[32];

		static ProjectSettings()
		{
			Layers[0] = "Default"; Layers[1] = "TransparentFX"; Layers[2] = "Ignore Raycast"; Layers[4] = "Water";
			Layers[8] = "GUI";
			Layers[9] = "VideoOverlay";		// a presenter's brick shown over the cut-scene (S_BrickPresenter)
			Layers[10] = "Layer_1_Bricks";
			Layers[11] = "Layer_0";
			Layers[15] = "GUIInit";			// GUI elements while they initialise (S_GUI_Element)
			Layers[22] = "Presenter";		// the feature presenter (S_BrickPresenter)
		}

		public static void Apply()
		{
			LayerMask.SetLayerNames(Layers);
			Input.SetAxes(new InputAxis[] {
				new InputAxis("Select", "return", "", "joystick button 0"),
				new InputAxis("SelectMouse", "mouse 0"),
				new InputAxis("Rotate", "mouse 1", "", "joystick button 1"),
				new InputAxis("Horizontal", "right", "left", "d", "a"),
				new InputAxis("Vertical", "up", "down", "w", "s"),
				InputAxis.Mouse("Mouse ScrollWheel", 2, 0.1f),
			});
			QualitySettings.SetLevels(new string[] { "Low", "Medium", "High", "Custom" });
			Screen.SetSupportedResolutions(new Resolution[] {
				new Resolution { width = 800, height = 600, refreshRate = 60 },
				new Resolution { width = 1024, height = 768, refreshRate = 60 },
				new Resolution { width = 1280, height = 720, refreshRate = 60 },
				new Resolution { width = 1600, height = 900, refreshRate = 60 },
				new Resolution { width = 1920, height = 1080, refreshRate = 60 },
			});
		}
	}
}
