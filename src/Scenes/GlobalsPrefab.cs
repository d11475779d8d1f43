// The GlobalVariables prefab (Resources/GlobalVariables in Unity): the object tagged GLOBALS with the game's global
// values (S_GlobalVariables) and the GUI scale (S_GUIManager) with its GUI camera. S_GUIManager.instance() loads it.
using UnityEngine;

namespace Scenes
{
	public static class GlobalsPrefab
	{
		public const string ResourceName = "GlobalVariables";

		public static void Register()
		{
			using (Kit.Prefabs())
			{
				GameObject root = Kit.Make("GlobalVariables");
				root.tag = "GLOBALS";
				root.AddComponent<S_GlobalVariables>();
				S_GUIManager gui = root.AddComponent<S_GUIManager>();
				Camera camera = Kit.Camera("GUICamera", root.transform, true, 300f, new string[] { "GUI" }, 10f);
				camera.clearFlags = CameraClearFlags.Depth;
				camera.transform.localPosition = new Vector3(0f, 0f, -100f);
				S_GUI_Camera orthographic = camera.gameObject.AddComponent<S_GUI_Camera>();
				orthographic.orthoCamera = camera;
				gui.guiCamera = camera;
				Engine.RegisterResource(ResourceName, root);
			}
		}
	}
}
