// The engine loop that Unity ran (Unity is not available on .NET): the live objects, Awake/OnEnable/Start, the frame
// (FixedUpdate, Update, Invoke, coroutines, LateUpdate, end of frame, Destroy), the scene table that
// Application.LoadLevel* uses, and the settings the program (player/) hands in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>
		/// Every frame advances game time by exactly this step, however long the frame really took;
		/// Unity measures each frame's real duration for deltaTime.
		/// </summary>
		public const float FrameTime = 1f / 60f;

		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> s_needStart = new List<MonoBehaviour>();
		static readonly List<Component> s_pendingWake = new List<Component>();
		static readonly List<Object> s_destroyQueue = new List<Object>();
		static readonly List<KeyValuePair<Object, float>> s_timedDestroy = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, Object> s_resources = new Dictionary<string, Object>();
		static readonly List<KeyValuePair<string, AsyncOperation>> s_pendingLoads = new List<KeyValuePair<string, AsyncOperation>>();
		static int s_defer;
		static float s_fixedAccumulator;

		/// <summary>Objects made while this is set are prefab templates: no scene, no messages; Instantiate copies them.</summary>
		public static bool PrefabMode;
		public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		/// <summary>
		/// Both folders lie under the process's current working directory, not where a Unity player
		/// puts its data folder or the per-user persistent folder.
		/// </summary>
		public static string DataPath = Path.Combine(Directory.GetCurrentDirectory(), "MouseCraft_Data");
		public static string PersistentDataPath = Path.Combine(Directory.GetCurrentDirectory(), "MouseCraft_Persistent");
		public static bool HasQuit { get; internal set; }
		internal static bool QuitRequested;
		internal static bool QuitCancelled;
		public static readonly List<string> OpenedUrls = new List<string>();
		public static readonly List<Exception> Exceptions = new List<Exception>();
		/// <summary>Where Debug.Log and print go; the program writes them to standard output.</summary>
		public static Action<LogType, string> LogHandler = (type, msg) => Console.WriteLine(msg);

		// Hooks the other parts of the stand-in fill: pointer messages before Update, physics after FixedUpdate,
		// work at the end of the frame (screenshots), and a reset of their own state.
		public static event Action BeforeUpdate;
		public static event Action AfterFixedUpdate;
		public static event Action EndOfFrame;
		public static event Action OnReset;

		#region HOST
		public static void RegisterScene(string name, Action build) { s_scenes[name] = build; }
		public static void RegisterResource(string path, Object obj) { s_resources[path] = obj; }

		/// <summary>Destroys everything and starts time again; the scene table and resources stay.</summary>
		public static void Reset()
		{
			foreach (GameObject go in s_objects.ToArray())
				if (!go.m_destroyed && go.m_transform.m_parent == null) Safe(() => go.OnDestroyNow());
			s_objects.Clear(); s_behaviours.Clear(); s_needStart.Clear(); s_pendingWake.Clear();
			s_destroyQueue.Clear(); s_timedDestroy.Clear(); s_pendingLoads.Clear();
			Coroutines.Clear(); Invokes.Clear();
			s_defer = 0; s_fixedAccumulator = 0f;
			Time.ResetClock();
			Input.Reset();
			HasQuit = QuitRequested = QuitCancelled = false;
			Application.m_loadedLevelName = "";
			OpenedUrls.Clear(); Exceptions.Clear();
			OnReset?.Invoke();
		}

		/// <summary>Loads a scene at once, as the first scene of the program.</summary>
		public static void LoadScene(string name) { DoLoad(name, false); }

		/// <summary>Runs one frame of 1/60 s.</summary>
		public static void Step()
		{
			Time.BeginFrame(FrameTime);
			Input.BeginFrame();
			RunStarts();

			s_fixedAccumulator += Time.deltaTime;
			while (Time.fixedDeltaTime > 0f && s_fixedAccumulator >= Time.fixedDeltaTime && Time.timeScale > 0f)
			{
				s_fixedAccumulator -= Time.fixedDeltaTime;
				Time.m_inFixed = true;
				Time.m_fixedTime += Time.fixedDeltaTime;
				ForEachBehaviour("FixedUpdate");
				Coroutines.ResumeFixed();
				Safe(() => AfterFixedUpdate?.Invoke());
				Time.m_inFixed = false;
			}

			Safe(() => BeforeUpdate?.Invoke());
			ForEachBehaviour("Update");
			Invokes.Run();
			Coroutines.ResumeFrame();
			ForEachBehaviour("LateUpdate");

			foreach (var timed in s_timedDestroy.ToArray())
				if (timed.Value <= Time.time) { s_timedDestroy.Remove(timed); Object.Destroy(timed.Key); }
			Coroutines.ResumeEndOfFrame();
			Safe(() => EndOfFrame?.Invoke());
			FlushDestroy();
			// Queued loads run after the frame's destruction, oldest first, and each
			// AsyncOperation completes as soon as its scene has been built, so an asynchronous
			// load never spans several frames here as it can in Unity.
			while (s_pendingLoads.Count > 0)
			{
				var load = s_pendingLoads[0];
				s_pendingLoads.RemoveAt(0);
				DoLoad(load.Key, load.Value.m_additive);
				load.Value.Complete();
			}
			if (QuitRequested) DoQuit();
		}
		#endregion

		#region REGISTRY
		internal static void Register(GameObject go) { s_objects.Add(go); }
		internal static void Unregister(GameObject go) { s_objects.Remove(go); }
		internal static IEnumerable<GameObject> LiveObjects() { return s_objects.Where(g => !g.m_destroyed).ToArray(); }

		internal static Type FindType(string name)
		{
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = asm.GetType(name) ?? asm.GetType("UnityEngine." + name);
				if (t != null) return t;
			}
			throw new ArgumentException("No component type " + name);
		}

		internal static Object LoadResource(string path)
		{
			return s_resources.TryGetValue(path, out Object o) ? o : null;
		}
		#endregion

		#region LIFECYCLE
		internal static void BeginDefer() { s_defer++; }
		internal static void EndDefer()
		{
			if (--s_defer > 0) return;
			while (s_pendingWake.Count > 0)
			{
				Component[] wake = s_pendingWake.ToArray();
				s_pendingWake.Clear();
				foreach (Component c in wake) Wake(c);
			}
		}

		internal static void ComponentAdded(Component c)
		{
			if (c is MonoBehaviour mb) { s_behaviours.Add(mb); s_needStart.Add(mb); }
			if (s_defer > 0) s_pendingWake.Add(c);
			else Wake(c);
		}

		static void Wake(Component c)
		{
			if (c.m_destroyed || !c.m_gameObject.activeInHierarchy) return;
			if (c is MonoBehaviour mb)
			{
				if (!mb.m_awoken)
				{
					mb.m_awoken = true;
					Messages.Call(mb, "Awake");
				}
				if (mb.m_enabled && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy) Messages.Call(mb, "OnEnable");
			}
			else if (c is Behaviour b && b.m_enabled) b.OnEnabledChanged(true);
		}

		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			if (go.m_isPrefab) return;
			List<Component> comps = new List<Component>();
			CollectActiveSubtree(go, comps);
			if (nowActive)
			{
				BeginDefer();
				s_pendingWake.AddRange(comps);
				EndDefer();
			}
			else
			{
				foreach (Component c in comps)
				{
					if (c is MonoBehaviour mb)
					{
						Coroutines.StopAll(mb);
						if (mb.m_enabled && mb.m_awoken) Messages.Call(mb, "OnDisable");
					}
					else if (c is Behaviour b && b.m_enabled) b.OnEnabledChanged(false);
				}
			}
		}

		// The components whose activeInHierarchy follows go's: go's own and its children's that are active themselves.
		static void CollectActiveSubtree(GameObject go, List<Component> comps)
		{
			comps.AddRange(go.m_components.Where(c => !c.m_destroyed));
			foreach (Transform child in go.m_transform.m_children.ToArray())
				if (child.m_gameObject.m_activeSelf) CollectActiveSubtree(child.m_gameObject, comps);
		}

		internal static void EnabledChanged(Behaviour b, bool enabled)
		{
			if (b is MonoBehaviour mb)
			{
				if (enabled && !mb.m_awoken) { mb.m_awoken = true; Messages.Call(mb, "Awake"); }
				Messages.Call(mb, enabled ? "OnEnable" : "OnDisable");
			}
			else b.OnEnabledChanged(enabled);
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in s_needStart.ToArray())
			{
				if (mb.m_destroyed) { s_needStart.Remove(mb); continue; }
				if (!mb.m_awoken || !mb.m_enabled || !mb.m_gameObject.activeInHierarchy) continue;
				s_needStart.Remove(mb);
				mb.m_started = true;
				Messages.Call(mb, "Start");
			}
		}

		static void ForEachBehaviour(string message)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (mb.m_destroyed || !mb.m_started || !mb.m_enabled || !mb.m_gameObject.activeInHierarchy) continue;
				if (message == "Update" && mb.m_destroyPending) continue;
				Messages.Call(mb, message);
			}
		}
		#endregion

		#region DESTROY
		internal static void QueueDestroy(Object obj) { if (!s_destroyQueue.Contains(obj)) s_destroyQueue.Add(obj); }
		internal static void ScheduleDestroy(Object obj, float time) { s_timedDestroy.Add(new KeyValuePair<Object, float>(obj, time)); }

		static void FlushDestroy()
		{
			while (s_destroyQueue.Count > 0)
			{
				Object[] queue = s_destroyQueue.ToArray();
				s_destroyQueue.Clear();
				foreach (Object o in queue) if (!o.m_destroyed) DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			Safe(() => obj.OnDestroyNow());
		}

		internal static void DestroyComponent(Component c, bool wasActive)
		{
			if (c is MonoBehaviour mb)
			{
				Coroutines.StopAll(mb);
				Invokes.CancelAll(mb, null);
				if (wasActive && mb.m_enabled && mb.m_awoken) Messages.Call(mb, "OnDisable");
				if (mb.m_awoken) Messages.Call(mb, "OnDestroy");
				s_behaviours.Remove(mb);
				s_needStart.Remove(mb);
			}
			else if (c is Behaviour b && wasActive && b.m_enabled) b.OnEnabledChanged(false);
			c.m_destroyed = true;
			c.m_gameObject.m_components.Remove(c);
		}
		#endregion

		#region SCENES
		internal static void QueueLoad(string name, AsyncOperation op) { s_pendingLoads.Add(new KeyValuePair<string, AsyncOperation>(name, op)); }

		static void DoLoad(string name, bool additive)
		{
			if (!s_scenes.TryGetValue(name, out Action build))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (!additive)
			{
				foreach (GameObject go in s_objects.ToArray())
					if (!go.m_destroyed && go.m_transform.m_parent == null && !go.m_dontDestroyOnLoad) DestroyNow(go);
				Time.m_levelLoadTime = Time.time;
			}
			Application.m_loadedLevelName = name;
			BeginDefer();
			try { Safe(build); }
			finally { EndDefer(); }
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (!mb.m_destroyed && mb.m_gameObject.activeInHierarchy && mb.m_enabled)
					Messages.CallWith(mb, "OnLevelWasLoaded", 0);
		}

		static void DoQuit()
		{
			QuitRequested = false;
			QuitCancelled = false;
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (!mb.m_destroyed) Messages.Call(mb, "OnApplicationQuit");
			if (QuitCancelled) { QuitCancelled = false; return; }
			HasQuit = true;
		}
		#endregion

		internal static void Safe(Action a)
		{
			try { a(); }
			catch (Exception e) { ReportException(e); }
		}

		internal static void ReportException(Exception e)
		{
			while (e is System.Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Exceptions.Add(e);
			LogHandler(LogType.Exception, e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}
	}
}
