/*
 * Overrides where settings are kept: the settings file, the save file and custom levels all go
 * under a "User Data" folder in the parent of Application.dataPath.
 */
using UnityEngine;
using System.IO;

public class S_SettingsSteam : S_Settings {

	protected override void SetDirectories()
	{
		mainDirectory = Application.dataPath;
		mainDirectory = Directory.GetParent( mainDirectory ).FullName;
		mainDirectory = mainDirectory.Replace('/', '\\');

		gameDirectory = Path.Combine(mainDirectory, "User Data");
		levelEditorDirectory = Path.Combine(gameDirectory, "Custom Levels");

		filePath = Path.Combine(gameDirectory, "settings.xml");

		// Sets the save file path.
		saveFilePath = Path.Combine(gameDirectory, "save.xml");
	}
}
