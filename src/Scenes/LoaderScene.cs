// The launcher scene (build index 0), built in code: the objects of the scene with their components and wiring.
using UnityEngine;

namespace Scenes
{
	public static class LoaderScene
	{
		public static void Build()
		{
			#region LOCALS
			S_Locals locals = new GameObject("Locals").AddComponent<S_Locals>();
			locals.localsFile = Resources.Load("Locals", typeof(TextAsset)) as TextAsset;
			locals.languageKeys = new string[] { "eng", "pl" };
			locals.languageNames = new string[] { "English", "Polski" };
			locals.langaugeFontModificator = new float[] { 1f, 1f };
			locals.langaugeTutorialScreenModificator = new float[] { 1f, 1f };
			#endregion
		}
	}
}
