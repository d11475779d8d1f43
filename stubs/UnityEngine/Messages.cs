// How Unity reached a script's methods by name (Unity is not available on .NET): messages found by reflection,
// private, protected and inherited alike; an argument sent to a method without parameters is dropped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(Type, string), MethodInfo[]> s_cache = new Dictionary<(Type, string), MethodInfo[]>();

		// The methods of that name, the most derived first (an override hides what it overrides).
		internal static MethodInfo[] Find(Type type, string name)
		{
			if (s_cache.TryGetValue((type, name), out MethodInfo[] found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(Flags))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition
						&& !list.Exists(o => o.GetBaseDefinition() == m.GetBaseDefinition() && m.GetParameters().Length == o.GetParameters().Length))
						list.Add(m);
			return s_cache[(type, name)] = list.ToArray();
		}

		static MethodInfo Pick(MethodInfo[] methods, bool hasValue)
		{
			foreach (MethodInfo m in methods)
				if (m.GetParameters().Length == (hasValue ? 1 : 0)) return m;
			return methods.Length > 0 ? methods[0] : null;
		}

		/// <summary>A Unity message without arguments (Awake, Start, Update, ...); a coroutine method is started.</summary>
		internal static bool Call(MonoBehaviour mb, string name)
		{
			MethodInfo m = Pick(Find(mb.GetType(), name), false);
			if (m == null) return false;
			Invoke(mb, m, null, false);
			return true;
		}

		internal static bool CallWith(MonoBehaviour mb, string name, object value)
		{
			MethodInfo m = Pick(Find(mb.GetType(), name), true);
			if (m == null) return false;
			Invoke(mb, m, value, true);
			return true;
		}

		/// <summary>SendMessage: every script of the object that has the method receives it.</summary>
		internal static bool Send(GameObject go, string name, object value)
		{
			if (go.m_destroyed || !go.activeInHierarchy) return false;
			bool received = false;
			foreach (Component c in go.m_components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || mb.m_destroyed) continue;
				MethodInfo m = Pick(Find(mb.GetType(), name), value != null);
				if (m == null) continue;
				received = true;
				Invoke(mb, m, value, true);
			}
			return received;
		}

		internal static void Invoke(MonoBehaviour mb, MethodInfo m, object value, bool hasValue)
		{
			object result = null;
			try
			{
				ParameterInfo[] ps = m.GetParameters();
				object[] args = ps.Length == 0 ? null : new object[] { Convert(value, ps[0].ParameterType) };
				result = m.Invoke(mb, args);
			}
			catch (Exception e) { Engine.ReportException(e); return; }
			if (result is IEnumerator routine && !mb.m_destroyed) mb.StartCoroutine(routine);
		}

		static object Convert(object value, Type type)
		{
			if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type.IsInstanceOfType(value)) return value;
			if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type) && !type.IsEnum) return System.Convert.ChangeType(value, type);
			if (type.IsEnum) return Enum.ToObject(type, value);
			return value;
		}
	}
}
