// The start (Unity's build settings and project settings): the table of scenes the game loads, each built in code
// with the game's real classes, and the project settings handed to the engine stand-in.
using UnityEngine;

namespace Scenes
{
	public static class Startup
	{
		/// <summary>The first scene of the build.</summary>
		public const string FirstScene = "loader";

		public static void Register()
		{
			Engine.RegisterScene(FirstScene, LoaderScene.Build);
		}
	}
}
