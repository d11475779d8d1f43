// What the start uses to build scenes and prefabs in code (Unity built them from scene and prefab assets):
// objects in a hierarchy, placeholder art (meshes, materials, clips), labels, EZ GUI buttons and cameras.
using System;
using UnityEngine;

namespace Scenes
{
	public static class Kit
	{
		#region OBJECTS
		public static GameObject Make(string name, Transform parent = null, float x = 0f, float y = 0f, float z = 0f)
		{
			GameObject go = new GameObject(name);
			if (parent != null)
			{
				go.transform.parent = parent;
				go.layer = parent.gameObject.layer;
			}
			go.transform.localPosition = new Vector3(x, y, z);
			return go;
		}

		public static GameObject Make(string name, Transform parent, Vector3 localPosition)
		{
			return Make(name, parent, localPosition.x, localPosition.y, localPosition.z);
		}

		public static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

		/// <summary>Wires a serialized field, private ones ([SerializeField]) too, as the scene asset did.</summary>
		public static void Set(object target, string field, object value)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				System.Reflection.FieldInfo f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
				if (f != null) { f.SetValue(target, value); return; }
			}
			throw new ArgumentException(target.GetType().Name + " has no field " + field);
		}

		public static GameObject Layer(GameObject go, string layer)
		{
			S_Helper.MoveToLayerRecursively(go.transform, LayerMask.NameToLayer(layer));
			return go;
		}

		/// <summary>While the returned scope lives, new objects are prefab templates: no scene, no messages.</summary>
		public static IDisposable Prefabs() { return new PrefabScope(); }

		sealed class PrefabScope : IDisposable
		{
			readonly bool m_previous = Engine.PrefabMode;
			public PrefabScope() { Engine.PrefabMode = true; }
			public void Dispose() { Engine.PrefabMode = m_previous; }
		}
		#endregion

		#region ART
		public static Material Material(Color color)
		{
			Material m = new Material(Shader.Find("Diffuse"));
			m.color = color;
			return m;
		}

		/// <summary>A blank placeholder: a quad of that size with a material.</summary>
		public static MeshRenderer Quad(GameObject go, float width, float height)
		{
			Mesh mesh = new Mesh();
			mesh.vertices = new Vector3[] { new Vector3(-width / 2f, -height / 2f, 0f), new Vector3(width / 2f, -height / 2f, 0f), new Vector3(width / 2f, height / 2f, 0f), new Vector3(-width / 2f, height / 2f, 0f) };
			mesh.triangles = new int[] { 0, 2, 1, 0, 3, 2 };
			go.AddComponent<MeshFilter>().sharedMesh = mesh;
			MeshRenderer r = go.AddComponent<MeshRenderer>();
			r.sharedMaterial = Material(Color.white);
			return r;
		}

		public static AnimationClip Clip(string name, float length) { return AnimationClip.Create(name, length); }

		public static Animation Animation(GameObject go, params AnimationClip[] clips)
		{
			Animation anim = go.AddComponent<Animation>();
			anim.playAutomatically = false;
			foreach (AnimationClip clip in clips) anim.AddClip(clip, clip.name);
			if (clips.Length > 0) anim.clip = clips[0];
			return anim;
		}
		#endregion

		#region GUI
		public static TextMesh Text(string name, Transform parent, float x, float y, string text, float characterSize = 1f, TextAnchor anchor = TextAnchor.MiddleCenter)
		{
			GameObject go = Make(name, parent, x, y, 0f);
			TextMesh tm = go.AddComponent<TextMesh>();
			tm.text = text;
			tm.characterSize = characterSize;
			tm.anchor = anchor;
			go.AddComponent<MeshRenderer>().sharedMaterial = Material(Color.white);
			return tm;
		}

		/// <summary>A localized text: its S_GUI_TextMeshElement sets the key's text and sizes it (basicCharacterSize, by the
		/// screen) at its start, in place.</summary>
		public static S_GUI_TextMeshElement Label(string name, Transform parent, float x, float y, float z, string key, float characterSize, float basicCharacterSize, TextAnchor anchor = TextAnchor.MiddleCenter)
		{
			TextMesh text = Text(name, parent, x, y, "", characterSize, anchor);
			text.transform.localPosition = new Vector3(x, y, z);
			S_GUI_TextMeshElement element = text.gameObject.AddComponent<S_GUI_TextMeshElement>();
			element.elementTransform = text.transform;
			element.textMesh = text;
			element.useLocals = true;
			element.localsKey = key;
			element.scaleType = S_GUI_Element.GUIScaleType.SCALE_BY_HEIGHT;
			element.basicCharacterSize = basicCharacterSize;
			element.dontSetPosition = true;
			return element;
		}

		/// <summary>An EZ GUI button whose methodToInvoke is the target's method.</summary>
		public static UIButton Button(string name, Transform parent, float x, float y, float width, float height, MonoBehaviour target, string method)
		{
			return Control<UIButton>(name, parent, x, y, width, height, target, method);
		}

		/// <summary>An EZ GUI control of that size, with its collider, whose methodToInvoke is the target's method.</summary>
		public static T Control<T>(string name, Transform parent, float x, float y, float width, float height, MonoBehaviour target, string method) where T : AutoSpriteControlBase
		{
			GameObject go = Make(name, parent, x, y, 0f);
			T control = go.AddComponent<T>();
			control.SetSize(width, height);
			control.scriptWithMethodToInvoke = target;
			control.methodToInvoke = method;
			go.AddComponent<BoxCollider>().size = new Vector3(width, height, 1f);
			return control;
		}

		public static Camera Camera(string name, Transform parent, bool orthographic, float size, string[] layers, float depth)
		{
			GameObject go = Make(name, parent);
			Camera cam = go.AddComponent<Camera>();
			cam.orthographic = orthographic;
			if (orthographic) cam.orthographicSize = size; else cam.fieldOfView = size;
			cam.cullingMask = LayerMask.GetMask(layers);
			cam.depth = depth;
			cam.farClipPlane = 2000f;
			cam.nearClipPlane = orthographic ? -1000f : 0.3f;
			return cam;
		}
		#endregion
	}
}
