// The start (Unity's build settings and project settings): the table of scenes the game loads, each built in code
// with the game's real classes, the prefabs the game loads from Resources, and the project settings handed to the
// engine stand-in.
using UnityEngine;

namespace Scenes
{
	public static class Startup
	{
		/// <summary>The first scene of the build.</summary>
		public const string FirstScene = "loader";

		public static void Register()
		{
			ProjectSettings.Apply();
			GlobalsPrefab.Register();
			Engine.RegisterScene(FirstScene, LoaderScene.Build);
			Engine.RegisterScene("logo", LogoScene.Build);
			Engine.RegisterScene("menu", MenuScene.Build);
			Engine.RegisterScene("mapa", MapScene.Build);
			Engine.RegisterScene("levelEditor", EditorScene.Build);
			for (int lab = 1; lab <= 4; lab++) LevelScene.Register(lab);
			Engine.RegisterScene("videoPlayer_ffmpeg", VideoScene.BuildFFmpeg);
			Engine.RegisterScene("videoPlayer", VideoScene.BuildMovieTexture);
		}
	}
}
