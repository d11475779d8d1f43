// Stand-in for UnityEngine's QualitySettings, PlayerPrefs, WWW and GUILayout (Unity is not available on .NET): quality
// values kept per level, preferences in memory, WWW reading file URLs (there is no network), GUILayout drawing nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
	// Each level keeps its own values: a change while a level is active stays with that level.
	public static class QualitySettings
	{
		sealed class Level { public int vSyncCount, antiAliasing, masterTextureLimit; }

		// vSyncCount, antiAliasing, masterTextureLimit of the presets; index 3 is the game's "custom" level.
		static readonly int[][] s_presets = { new[] { 0, 0, 2 }, new[] { 1, 0, 1 }, new[] { 1, 4, 0 }, new[] { 1, 2, 0 } };
		static string[] s_names = { "Low", "Medium", "High", "Custom" };
		static Level[] s_levels;
		static int s_current;

		static QualitySettings() { ResetLevels(); }

		// Each test starts fresh: Engine.Reset puts the quality levels back to their presets and empties PlayerPrefs.
		[ModuleInitializer]
		internal static void HookReset() { Engine.OnReset += ResetLevels; Engine.OnReset += PlayerPrefs.DeleteAll; }

		// The levels start at their presets, on the "High" level (or the last one if there are fewer).
		static void ResetLevels()
		{
			s_levels = new Level[s_names.Length];
			for (int i = 0; i < s_levels.Length; i++)
			{
				int[] p = s_presets[Math.Min(i, s_presets.Length - 1)];
				s_levels[i] = new Level { vSyncCount = p[0], antiAliasing = p[1], masterTextureLimit = p[2] };
			}
			s_current = Math.Min(2, s_levels.Length - 1);
		}

		/// <summary>The project's quality level names, handed in by the start; they stay through Engine.Reset.</summary>
		public static void SetLevels(string[] names)
		{
			if (names == null || names.Length == 0) throw new ArgumentException("At least one quality level is needed.");
			s_names = names.ToArray();
			ResetLevels();
		}

		public static string[] names { get { return s_names.ToArray(); } }
		public static int GetQualityLevel() { return s_current; }
		public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			s_current = Mathf.Clamp(index, 0, s_levels.Length - 1);
		}

		public static int vSyncCount { get { return s_levels[s_current].vSyncCount; } set { s_levels[s_current].vSyncCount = value; } }
		public static int antiAliasing { get { return s_levels[s_current].antiAliasing; } set { s_levels[s_current].antiAliasing = value; } }
		public static int masterTextureLimit { get { return s_levels[s_current].masterTextureLimit; } set { s_levels[s_current].masterTextureLimit = value; } }
	}

	// Kept in memory only, emptied by Engine.Reset.
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();

		static T Get<T>(string key, T defaultValue) { return s_values.TryGetValue(key, out object v) && v is T t ? t : defaultValue; }

		public static void SetInt(string key, int value) { s_values[key] = value; }
		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static void SetFloat(string key, float value) { s_values[key] = value; }
		public static float GetFloat(string key) { return Get(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key) { return Get(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static bool HasKey(string key) { return s_values.ContainsKey(key); }
		public static void DeleteAll() { s_values.Clear(); }
		public static void Save() { }
	}

	// A file:// URL reads the file; any other URL fails, as there is no network. Either is done on the next frame.
	public sealed class WWW : IYieldWait, IDisposable
	{
		readonly string m_url;
		readonly int m_frame;
		readonly byte[] m_bytes;
		readonly string m_error;

		public WWW(string url)
		{
			m_url = url;
			m_frame = Time.frameCount;
			string path = FilePath(url);
			if (path == null) m_error = "Could not resolve host";
			else
			{
				try { m_bytes = File.ReadAllBytes(path); }
				catch (Exception) { m_error = "Couldn't open file " + path; }
			}
		}

		// The local path of a file URL: file:///abs/path, file://C:\dir\file (as the game builds them), file:///C:/dir/file.
		static string FilePath(string url)
		{
			if (url == null || !url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) return null;
			string path = url.Substring(7);
			if (path.StartsWith("localhost/", StringComparison.OrdinalIgnoreCase)) path = path.Substring(9);
			if (path.Contains('%')) path = Uri.UnescapeDataString(path);
			if (path.Length > 2 && path[0] == '/' && path[2] == ':') path = path.Substring(1);
			if (Path.DirectorySeparatorChar == '/' && !File.Exists(path)) path = path.Replace('\\', '/');
			return path;
		}

		public string url { get { return m_url; } }
		public bool isDone { get { return Time.frameCount > m_frame; } }
		public string error { get { return isDone ? m_error : null; } }
		public byte[] bytes { get { return isDone && m_bytes != null ? m_bytes.ToArray() : new byte[0]; } }
		public string text { get { return isDone && m_bytes != null ? Encoding.UTF8.GetString(m_bytes).TrimStart('\uFEFF') : ""; } }

		// A new texture on each call, as in Unity.
		public Texture2D texture
		{
			get
			{
				Texture2D tex = new Texture2D(2, 2);
				tex.LoadImage(bytes);
				return tex;
			}
		}

		public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }
		public void Dispose() { }

		bool IYieldWait.keepWaiting { get { return !isDone; } }
	}

	public sealed class GUILayoutOption { internal GUILayoutOption() { } }

	// Nothing is drawn here: the layout calls do nothing and no button is ever pressed.
	public static class GUILayout
	{
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
	}
}
