// Stand-in for UnityEngine.Application (Unity is not available on .NET): scene loading through the program's scene
// table, the data folders the program sets, Quit with OnApplicationQuit, and OpenURL recorded (no browser here).
namespace UnityEngine
{
	public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, LinuxPlayer = 13 }

	public static partial class Application
	{
		internal static string m_loadedLevelName = "";

		public static string loadedLevelName { get { return m_loadedLevelName; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
		public static string dataPath { get { return Engine.DataPath; } }
		public static string persistentDataPath { get { return Engine.PersistentDataPath; } }

		public static void LoadLevel(string name) { Engine.QueueLoad(name, new AsyncOperation()); }
		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			AsyncOperation op = new AsyncOperation();
			Engine.QueueLoad(levelName, op);
			return op;
		}
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			AsyncOperation op = new AsyncOperation { m_additive = true };
			Engine.QueueLoad(levelName, op);
			return op;
		}

		public static void Quit() { Engine.QuitRequested = true; }
		public static void CancelQuit() { Engine.QuitCancelled = true; }
		public static void OpenURL(string url) { Engine.OpenedUrls.Add(url); Debug.Log("OpenURL: " + url); }
	}
}
