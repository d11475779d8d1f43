// Stand-in for UnityEngine.Resources (Unity is not available on .NET): the prefabs the start registers, and the
// files under src/Resources (copied beside the program): text and .bytes files as TextAsset, others by their loaders.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<Type, Func<string, Object>> s_loaders = new Dictionary<Type, Func<string, Object>>();
		static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();

		// How a file becomes an asset of that type (Texture2D, MovieTexture, ...).
		internal static void AddLoader(Type type, Func<string, Object> loader) { s_loaders[type] = loader; }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object registered = Engine.LoadResource(path);
			if (registered != null) return systemTypeInstance.IsInstanceOfType(registered) ? registered : null;
			string key = path + "|" + systemTypeInstance.Name;
			if (s_loaded.TryGetValue(key, out Object cached) && cached) return cached;
			string file = FindFile(path);
			if (file == null) return null;
			Object asset = null;
			foreach (var loader in s_loaders)
				if (systemTypeInstance.IsAssignableFrom(loader.Key) && loader.Key != typeof(TextAsset) && (asset = loader.Value(file)) != null) break;
			if (asset == null && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
				asset = new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
			if (asset == null) return null;
			asset.name = Path.GetFileName(path);
			return s_loaded[key] = asset;
		}

		// The file whose path, without its last extension, is the one asked for.
		static string FindFile(string path)
		{
			string full = Path.Combine(Engine.ResourcesPath, path.Replace('\\', '/'));
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			string name = Path.GetFileName(full);
			foreach (string f in Directory.GetFiles(dir))
				if (Path.GetFileNameWithoutExtension(f) == name) return f;
			return null;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (var pair in new List<KeyValuePair<string, Object>>(s_loaded))
				if (ReferenceEquals(pair.Value, assetToUnload)) s_loaded.Remove(pair.Key);
		}
	}
}
