// Stand-in for UnityEngine's rendering data (Unity is not available on .NET): renderers with their per-renderer material
// instances and bounds, materials and shaders, meshes that really combine, mesh filters, text meshes, lights and
// particle systems. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		bool m_enabled = true;
		Material[] m_materials = new Material[0];
		// The materials this renderer copied for itself; a copied renderer makes its own on first use.
		[NonSerialized] List<Material> m_instances = new List<Material>();

		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		/// <summary>
		/// A renderer that is enabled and sits on an active object counts as visible in this stub.
		/// Unity instead reports whether any camera, including the scene view camera, currently
		/// sees it.
		/// </summary>
		public bool isVisible { get { return m_enabled && !m_destroyed && m_gameObject != null && m_gameObject.activeInHierarchy; } }

		public Material sharedMaterial
		{
			get { return m_materials.Length > 0 ? m_materials[0] : null; }
			set
			{
				if (m_materials.Length == 0) m_materials = new Material[] { value };
				else { m_materials = (Material[])m_materials.Clone(); m_materials[0] = value; }
			}
		}
		public Material[] sharedMaterials
		{
			get { return (Material[])m_materials.Clone(); }
			set { m_materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		// Reading material(s) swaps each shared material for a copy of its own, once, as Unity does.
		public Material material
		{
			get
			{
				if (m_materials.Length == 0) return null;
				Own(0);
				return m_materials[0];
			}
			set { sharedMaterial = value; }
		}
		public Material[] materials
		{
			get
			{
				for (int i = 0; i < m_materials.Length; i++) Own(i);
				return (Material[])m_materials.Clone();
			}
			set { sharedMaterials = value; }
		}

		void Own(int i)
		{
			Material m = m_materials[i];
			if (m == null || m_instances.Exists(x => ReferenceEquals(x, m))) return;
			Material copy = Object.Instantiate(m);
			copy.name = m.name + " (Instance)";
			m_instances.Add(copy);
			m_materials[i] = copy;
		}

		// World box: the mesh's bounds through the transform, a text mesh's estimated box, or a unit box.
		public Bounds bounds
		{
			get
			{
				Transform t = transform;
				MeshFilter mf = GetComponent<MeshFilter>();
				if (mf != null && mf.sharedMesh != null) return Mesh.TransformBounds(mf.sharedMesh.bounds, t.localToWorldMatrix);
				TextMesh tm = GetComponent<TextMesh>();
				if (tm != null) return Mesh.TransformBounds(tm.LocalBounds(), t.localToWorldMatrix);
				Vector3 s = t.lossyScale;
				return new Bounds(t.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

		Shader(string name) { this.name = name; }

		public static Shader Find(string name)
		{
			if (name == null) return null;
			// Any name gives a shader in this stub, and later calls with that name return the same
			// object. Unity instead returns null for a shader it cannot find.
			if (!s_shaders.TryGetValue(name, out Shader s) || s == null) s_shaders[name] = s = new Shader(name);
			return s;
		}
	}

	public class Material : Object, ICloneHook
	{
		Shader m_shader;
		Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		Dictionary<string, float> m_floats = new Dictionary<string, float>();
		Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> m_scales = new Dictionary<string, Vector2>();
		Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();

		public Material(Shader shader) { m_shader = shader; }
		public Material(Material source)
		{
			name = source.name;
			m_shader = source.m_shader;
			CopyProperties(source);
		}

		void CopyProperties(Material source)
		{
			m_colors = new Dictionary<string, Color>(source.m_colors);
			m_floats = new Dictionary<string, float>(source.m_floats);
			m_textures = new Dictionary<string, Texture>(source.m_textures);
			m_scales = new Dictionary<string, Vector2>(source.m_scales);
			m_offsets = new Dictionary<string, Vector2>(source.m_offsets);
		}

		void ICloneHook.AfterClone(Object copy) { ((Material)copy).CopyProperties(this); }

		public Shader shader { get { return m_shader; } set { m_shader = value; } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		// A colour never set reads as the usual shader defaults: white, or half grey for particle tints.
		public Color GetColor(string propertyName)
		{
			if (m_colors.TryGetValue(propertyName, out Color c)) return c;
			return propertyName == "_TintColor" ? new Color(0.5f, 0.5f, 0.5f, 0.5f) : Color.white;
		}
		public void SetColor(string propertyName, Color color) { m_colors[propertyName] = color; }
		public float GetFloat(string propertyName) { return m_floats.TryGetValue(propertyName, out float f) ? f : 0f; }
		public void SetFloat(string propertyName, float value) { m_floats[propertyName] = value; }
		public Texture GetTexture(string propertyName) { return m_textures.TryGetValue(propertyName, out Texture t) ? t : null; }
		public void SetTexture(string propertyName, Texture texture) { m_textures[propertyName] = texture; }
		public Vector2 GetTextureScale(string propertyName) { return m_scales.TryGetValue(propertyName, out Vector2 v) ? v : new Vector2(1f, 1f); }
		public void SetTextureScale(string propertyName, Vector2 scale) { m_scales[propertyName] = scale; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { m_offsets[propertyName] = offset; }
	}

	public struct CombineInstance : IEquatable<CombineInstance>
	{
		Mesh m_mesh;
		Matrix4x4 m_transform;
		int m_subMeshIndex;

		public Mesh mesh { get { return m_mesh; } set { m_mesh = value; } }
		public Matrix4x4 transform { get { return m_transform; } set { m_transform = value; } }

		// Field by field, as a struct compares (List.Remove finds the instance it was given).
		public bool Equals(CombineInstance other) { return Equals(m_mesh, other.m_mesh) && m_transform.Equals(other.m_transform) && m_subMeshIndex == other.m_subMeshIndex; }
		public override bool Equals(object other) { return other is CombineInstance c && Equals(c); }
		public override int GetHashCode() { return HashCode.Combine(ReferenceEquals(m_mesh, null) ? 0 : m_mesh.GetHashCode(), m_transform, m_subMeshIndex); }
	}

	public sealed class Mesh : Object
	{
		Vector3[] m_vertices = new Vector3[0];
		Vector3[] m_normals = new Vector3[0];
		Vector2[] m_uv = new Vector2[0];
		Color[] m_colors = new Color[0];
		int[] m_triangles = new int[0];
		Bounds m_bounds;

		public Mesh() { }

		// The getters hand out copies and the setters take copies, so the arrays are never changed in place.
		public Vector3[] vertices { get { return (Vector3[])m_vertices.Clone(); } set { m_vertices = Copy(value); RecalculateBounds(); } }
		public Vector3[] normals { get { return (Vector3[])m_normals.Clone(); } set { m_normals = Copy(value); } }
		public Color[] colors { get { return (Color[])m_colors.Clone(); } set { m_colors = Copy(value); } }
		public int[] triangles { get { return (int[])m_triangles.Clone(); } set { m_triangles = Copy(value); RecalculateBounds(); } }
		public Bounds bounds { get { return m_bounds; } set { m_bounds = value; } }

		static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

		public void Clear()
		{
			m_vertices = new Vector3[0]; m_normals = new Vector3[0]; m_uv = new Vector2[0]; m_colors = new Color[0]; m_triangles = new int[0];
			m_bounds = new Bounds();
		}

		public void CombineMeshes(CombineInstance[] combine) { CombineMeshes(combine, true, true); }
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes) { CombineMeshes(combine, mergeSubMeshes, true); }
		// Replaces this mesh with the given meshes, each moved by its matrix; everything ends in one triangle list.
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			// mergeSubMeshes is never read here. With false, Unity keeps each input as its own
			// submesh, but this stub always produces a single triangle list.
			List<Mesh> meshes = new List<Mesh>();
			List<Matrix4x4> matrices = new List<Matrix4x4>();
			bool anyNormals = false, anyUv = false, anyColors = false;
			foreach (CombineInstance ci in combine)
			{
				if (ci.mesh == null) continue;
				meshes.Add(ci.mesh);
				matrices.Add(useMatrices ? ci.transform : Matrix4x4.identity);
				anyNormals |= ci.mesh.m_normals.Length > 0;
				anyUv |= ci.mesh.m_uv.Length > 0;
				anyColors |= ci.mesh.m_colors.Length > 0;
			}
			List<Vector3> verts = new List<Vector3>(), norms = new List<Vector3>();
			List<Vector2> uvs = new List<Vector2>();
			List<Color> cols = new List<Color>();
			List<int> tris = new List<int>();
			for (int m = 0; m < meshes.Count; m++)
			{
				Mesh src = meshes[m];
				Matrix4x4 mat = matrices[m], normalMat = mat.inverse.transpose;
				int offset = verts.Count, n = src.m_vertices.Length;
				for (int i = 0; i < n; i++)
				{
					verts.Add(mat.MultiplyPoint3x4(src.m_vertices[i]));
					if (anyNormals) norms.Add(i < src.m_normals.Length ? normalMat.MultiplyVector(src.m_normals[i]).normalized : Vector3.zero);
					if (anyUv) uvs.Add(i < src.m_uv.Length ? src.m_uv[i] : Vector2.zero);
					if (anyColors) cols.Add(i < src.m_colors.Length ? src.m_colors[i] : Color.white);
				}
				foreach (int index in src.m_triangles) tris.Add(index + offset);
			}
			m_vertices = verts.ToArray(); m_normals = norms.ToArray(); m_uv = uvs.ToArray(); m_colors = cols.ToArray(); m_triangles = tris.ToArray();
			RecalculateBounds();
		}

		public void RecalculateBounds()
		{
			if (m_vertices.Length == 0) { m_bounds = new Bounds(); return; }
			Bounds b = new Bounds(m_vertices[0], Vector3.zero);
			foreach (Vector3 v in m_vertices) b.Encapsulate(v);
			m_bounds = b;
		}

		// Each vertex gets the area-weighted average of the normals of the triangles that use it.

		public void Optimize() { }

		internal static Bounds TransformBounds(Bounds b, Matrix4x4 m)
		{
			Vector3 c = m.MultiplyPoint3x4(b.center), e = b.extents;
			Vector3 ext = new Vector3(
				Mathf.Abs(m.m00) * e.x + Mathf.Abs(m.m01) * e.y + Mathf.Abs(m.m02) * e.z,
				Mathf.Abs(m.m10) * e.x + Mathf.Abs(m.m11) * e.y + Mathf.Abs(m.m12) * e.z,
				Mathf.Abs(m.m20) * e.x + Mathf.Abs(m.m21) * e.y + Mathf.Abs(m.m22) * e.z);
			return new Bounds(c, ext * 2f);
		}
	}

	public sealed class MeshFilter : Component
	{
		Mesh m_mesh;
		// The copy this filter made for itself; a copied filter makes its own on first use.
		[NonSerialized] Mesh m_instance;

		public Mesh sharedMesh { get { return m_mesh; } set { m_mesh = value; } }
		public Mesh mesh
		{
			get
			{
				if (m_mesh == null) { m_instance = m_mesh = new Mesh(); return m_mesh; }
				if (!ReferenceEquals(m_mesh, m_instance))
				{
					Mesh copy = Object.Instantiate(m_mesh);
					copy.name = m_mesh.name + " Instance";
					m_instance = m_mesh = copy;
				}
				return m_mesh;
			}
			set { m_instance = m_mesh = value; }
		}
	}

	public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
	public enum TextAlignment { Left = 0, Center = 1, Right = 2 }

	public sealed class TextMesh : Component
	{
		string m_text = "";

		public string text { get { return m_text; } set { m_text = value ?? ""; } }
		public TextAnchor anchor { get; set; } = TextAnchor.UpperLeft;
		public TextAlignment alignment { get; set; } = TextAlignment.Left;
		public float characterSize { get; set; } = 1f;
		public int fontSize { get; set; }
		public float lineSpacing { get; set; } = 1f;
		public float offsetZ { get; set; }
		public Color color { get; set; } = Color.white;

		// An estimate of the text's box in local space: a line is characterSize * fontSize / 10 high (the default font
		// being 16 pixels) and a character half as wide, placed around the origin by the anchor.
		internal Bounds LocalBounds()
		{
			string[] lines = m_text.Replace("\r", "").Split('\n');
			int longest = 0;
			foreach (string l in lines) longest = Math.Max(longest, l.Length);
			float lineHeight = characterSize * (fontSize > 0 ? fontSize : 16) * 0.1f;
			float h = m_text.Length == 0 ? 0f : lineHeight * (1f + (lines.Length - 1) * lineSpacing), w = longest * lineHeight * 0.5f;
			int column = (int)anchor % 3, row = (int)anchor / 3;
			float x = column == 0 ? w * 0.5f : column == 1 ? 0f : -w * 0.5f;
			float y = row == 0 ? -h * 0.5f : row == 1 ? 0f : h * 0.5f;
			return new Bounds(new Vector3(x, y, offsetZ), new Vector3(w, h, 0f));
		}
	}

	public sealed class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
		public float range { get; set; } = 10f;
	}

	public sealed class ParticleSystem : Component
	{
		enum State { Auto, Playing, Paused, Stopped }
		State m_state = State.Auto;
		float m_startTime, m_pausedAt;

		public bool enableEmission { get; set; } = true;
		public bool playOnAwake { get; set; } = true;
		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;

		// A system that plays on awake plays while its object is active; a non-looping one ends after its duration.
		public bool isPlaying
		{
			get
			{
				if (m_state == State.Auto) return playOnAwake && m_gameObject != null && m_gameObject.activeInHierarchy;
				return m_state == State.Playing && (loop || Time.time - m_startTime < duration);
			}
		}
		public bool isPaused { get { return m_state == State.Paused; } }

		public void Play() { Play(true); }
		/// <summary>
		/// withChildren is ignored here. Unity also starts the particle systems on child objects.
		/// </summary>
		public void Play(bool withChildren)
		{
			if (m_state == State.Paused) m_startTime = Time.time - m_pausedAt;
			else if (!isPlaying) m_startTime = Time.time;
			m_state = State.Playing;
		}
		public void Stop() { Stop(true); }
		/// <summary>
		/// withChildren is ignored here, and stopping only changes the state. Unity also stops the
		/// child systems.
		/// </summary>
		public void Stop(bool withChildren) { m_state = State.Stopped; }
		public void Pause() { Pause(true); }
		/// <summary>
		/// withChildren is ignored here. Unity also pauses the child systems.
		/// </summary>
		public void Pause(bool withChildren)
		{
			if (!isPlaying) return;
			m_pausedAt = m_state == State.Playing ? Time.time - m_startTime : 0f;
			m_state = State.Paused;
		}
		public void Clear() { Clear(true); }
		/// <summary>
		/// Does nothing in this stub. Unity removes the live particles of the system and, when
		/// withChildren is true, those of its children.
		/// </summary>
		public void Clear(bool withChildren) { }
	}
}
