// The menu scene, built in code: the objects kept across scenes (the level loader brings in its loading panel, and at
// its end the GUI camera puts the main menu prefab, S_Settings.menuGUIPrefab, under itself).
namespace Scenes
{
	public static class MenuScene
	{
		public static void Build()
		{
			Persistent.Build();
		}
	}
}
