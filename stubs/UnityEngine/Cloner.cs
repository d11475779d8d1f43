// How Unity copied objects and filled serialized fields (Unity is not available on .NET): Instantiate copies a
// GameObject hierarchy with its components and their serialized fields, pointing references inside the copied
// hierarchy at the copies; a new script's serialized fields get the deserialized defaults.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly s_engine = typeof(Object).Assembly;

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				// Any original that is neither a GameObject nor a Component is copied member by
				// member here, so its arrays, lists and class instances stay shared with the
				// original; Unity's Instantiate gives a ScriptableObject copies of its serialized
				// fields instead.
				Object copy = (Object)CopyAsset(original);
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			Engine.BeginDefer();
			GameObject clone;
			try
			{
				clone = CopyHierarchy(source, null, map);
				clone.name = source.name + "(Clone)";
				foreach (var pair in map.ToArray())
					if (pair.Key is Component src) CopyComponent(src, (Component)pair.Value, map);
				if (position.HasValue) clone.m_transform.localPosition = position.Value;
				if (rotation.HasValue) clone.m_transform.localRotation = rotation.Value;
				if (!source.m_isPrefab && source.m_transform.m_parent != null)
				{
					Transform p = source.m_transform.m_parent;
					if (!position.HasValue) clone.m_transform.localPosition = source.m_transform.position;
					if (!rotation.HasValue) clone.m_transform.localRotation = source.m_transform.rotation;
					clone.m_transform.localScale = source.m_transform.lossyScale;
				}
			}
			finally { Engine.EndDefer(); }
			return map[original];
		}

		static GameObject CopyHierarchy(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject dst = new GameObject(src.name);
			map[src] = dst;
			map[src.m_transform] = dst.m_transform;
			dst.m_activeSelf = src.m_activeSelf;
			dst.m_tag = src.m_tag;
			dst.layer = src.layer;
			dst.m_transform.CopyLocal(src.m_transform);
			if (parent != null) { dst.m_transform.m_parent = parent; parent.m_children.Add(dst.m_transform); }
			foreach (Component c in src.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType());
				copy.m_gameObject = dst;
				dst.m_components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.m_transform.m_children)
				CopyHierarchy(child.m_gameObject, dst.m_transform, map);
			foreach (Component copy in dst.m_components)
				if (!(copy is Transform) && !dst.m_isPrefab) Engine.ComponentAdded(copy);
			return dst;
		}

		static void CopyComponent(Component src, Component dst, Dictionary<Object, Object> map)
		{
			if (src is Transform) return;
			if (src is Behaviour b) ((Behaviour)dst).m_enabled = b.m_enabled;
			bool builtIn = !(src is MonoBehaviour);
			for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
					if (builtIn ? !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType) : IsSerialized(f))
						f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
			if (src is ICloneHook hook) hook.AfterClone(dst);
		}

		// Unity's rule: public or [SerializeField], not static, not [NonSerialized], of a type it can serialize.
		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsNotSerialized || f.IsInitOnly || f.IsLiteral) return false;
			if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
			return IsSerializableType(f.FieldType);
		}

		static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
			if (t.IsGenericType || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.IsValueType && t.Assembly == s_engine) return true;
			return t.IsSerializable && !typeof(IDictionary).IsAssignableFrom(t) && !typeof(ICollection).IsAssignableFrom(t);
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null) return null;
			if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			Type t = value.GetType();
			// Below seven levels of nesting a plain class instance is not copied: the clone's
			// field keeps the same reference as the original's, so changing it through one copy
			// changes the other, which Unity's serialized copy does not do.
			if (t.IsValueType || value is string || depth > 7) return value;
			if (value is Array arr)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value) list.Add(CopyValue(item, map, depth + 1));
				return list;
			}
			if (t.IsSerializable && !(value is Delegate) && !(value is IEnumerable))
			{
				object copy = RuntimeHelpers.GetUninitializedObject(t);
				for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
					foreach (FieldInfo f in bt.GetFields(Fields))
						if (!f.IsStatic) f.SetValue(copy, IsSerialized(f) ? CopyValue(f.GetValue(value), map, depth + 1) : f.GetValue(value));
				return copy;
			}
			return value;
		}

		// An asset copy (material, mesh, texture, ...): a shallow copy with a new identity.
		static object CopyAsset(Object original)
		{
			MethodInfo clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
			Object copy = (Object)clone.Invoke(original, null);
			copy.NewIdentity();
			copy.name = original.name + "(Clone)";
			if (copy is ICloneHook hook) hook.AfterClone(copy);
			return copy;
		}

		/// <summary>A new script's serialized fields as Unity deserializes them: strings "", arrays and Lists empty, [Serializable] classes made.</summary>
		internal static void InitSerializedDefaults(object target, int depth = 0)
		{
			if (!(target is MonoBehaviour) && depth == 0) return;
			for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (!IsSerialized(f) || f.GetValue(target) != null) continue;
					Type ft = f.FieldType;
					if (ft == typeof(string)) f.SetValue(target, "");
					else if (ft.IsArray) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(ft));
					else if (!typeof(Object).IsAssignableFrom(ft) && !ft.IsValueType && depth < 7)
					{
						object inst = ft.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(ft) : RuntimeHelpers.GetUninitializedObject(ft);
						InitSerializedDefaults(inst, depth + 1);
						f.SetValue(target, inst);
					}
				}
		}
	}

	// A part of the stand-in that must fix up its own state after Instantiate copied it.
	internal interface ICloneHook { void AfterClone(Object copy); }
}
