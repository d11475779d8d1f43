// Stand-in for UnityEngine.GameObject (Unity is not available on .NET): components, activation, tags, layers,
// the Find queries and the SendMessage family.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed partial class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal bool m_dontDestroyOnLoad;
		internal bool m_isPrefab;
		internal string m_tag = "Untagged";
		internal Transform m_transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_isPrefab = Engine.PrefabMode;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			if (!m_isPrefab) Engine.Register(this);
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public bool isPrefab { get { return m_isPrefab; } }

		/// <summary>
		/// Any int is kept as the layer here. Unity accepts only 0 to 31 and logs an error for any
		/// other value.
		/// </summary>
		public int layer { get; set; }
		public string tag
		{
			get { return m_tag; }
			// Any string is stored as the tag here, and CompareTag just compares strings. Unity
			// rejects a tag that is not defined in the project's tag list with an error.
			set { m_tag = value; }
		}
		public bool CompareTag(string t) { return m_tag == t; }

		#region ACTIVE
		public bool activeSelf { get { return m_activeSelf; } }
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_transform; t != null; t = t.m_parent)
					if (!t.m_gameObject.m_activeSelf) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value || m_destroyed) return;
			bool before = activeInHierarchy;
			m_activeSelf = value;
			if (before != activeInHierarchy) Engine.ActiveChanged(this, !before);
		}
		#endregion

		#region COMPONENTS
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.m_gameObject = this;
			Cloner.InitSerializedDefaults(c);
			m_components.Add(c);
			if (c is BoxCollider box) box.Fit();
			if (!m_isPrefab) Engine.ComponentAdded(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className) { return AddComponent(Engine.FindType(className)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
				if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type)
		{
			foreach (Component c in m_components)
				if (c.GetType().Name == type && !c.m_destroyed) return c;
			return null;
		}
		public Component[] GetComponents(Type type) { return m_components.Where(c => type.IsInstanceOfType(c) && !c.m_destroyed).ToArray(); }
		public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }

		public Component GetComponentInChildren(Type type)
		{
			return GetComponentsInChildren(type, false).FirstOrDefault();
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> found = new List<Component>();
			Collect(this, type, includeInactive, found);
			return found.ToArray();
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		static void Collect(GameObject go, Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			foreach (Component c in go.m_components)
				if (type.IsInstanceOfType(c) && !c.m_destroyed) found.Add(c);
			foreach (Transform child in go.m_transform.m_children.ToArray())
				Collect(child.m_gameObject, type, includeInactive, found);
		}
		public Component GetComponentInParent(Type type)
		{
			// This walk searches inactive parents too, and the object itself even when it is
			// inactive. By default, Unity's GetComponentInParent returns only components on active
			// GameObjects.
			for (Transform t = m_transform; t != null; t = t.m_parent)
			{
				Component c = t.m_gameObject.GetComponent(type);
				if (c) return c;
			}
			return null;
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		#endregion

		#region MESSAGES
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = Messages.Send(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			for (Transform t = m_transform; t != null; t = t.m_parent)
				received |= Messages.Send(t.m_gameObject, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = Broadcast(this, methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		static bool Broadcast(GameObject go, string methodName, object parameter)
		{
			bool received = Messages.Send(go, methodName, parameter);
			foreach (Transform child in go.m_transform.m_children.ToArray())
				received |= Broadcast(child.m_gameObject, methodName, parameter);
			return received;
		}
		#endregion

		#region FIND
		public static GameObject Find(string name)
		{
			if (name.Contains('/'))
			{
				string[] parts = name.TrimStart('/').Split('/');
				foreach (GameObject root in Engine.LiveObjects().Where(g => g.m_transform.m_parent == null && g.name == parts[0] && g.activeInHierarchy))
				{
					Transform t = root.m_transform.Find(string.Join("/", parts.Skip(1)));
					if (parts.Length == 1) return root;
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return Engine.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag that is not defined gives null in this stub. Unity throws a UnityException for
			// it.
			return Engine.LiveObjects().FirstOrDefault(g => g.m_tag == tag && g.activeInHierarchy);
		}
		#endregion

		// As in Unity, a parent's OnDestroy still sees its children alive: they go after it.
		internal override void OnDestroyNow()
		{
			bool wasActive = activeInHierarchy;
			foreach (Component c in m_components.ToArray())
				if (!c.m_destroyed && !(c is Transform)) Engine.DestroyComponent(c, wasActive);
			foreach (Transform child in m_transform.m_children.ToArray())
				child.m_gameObject.OnDestroyNow();
			if (!m_transform.m_destroyed) Engine.DestroyComponent(m_transform, wasActive);
			if (m_transform.m_parent != null) m_transform.m_parent.m_children.Remove(m_transform);
			m_destroyed = true;
			Engine.Unregister(this);
		}
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
