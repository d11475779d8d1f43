// Replacement for EZ GUI's SpriteManager 2 sprites and SpriteText (the Unity UI library is not available on .NET):
// nothing is drawn; a sprite keeps its size (a quad mesh of that size, so bounds and fitted colliders match), colour,
// hidden state, camera and the animation playing; a text keeps its text and character size.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpriteRoot : MonoBehaviour
{
	public float width;
	public float height;
	public Color color = Color.white;
	public Vector2 bleedCompensation;
	public Vector3 offset;
	public Camera renderCamera;

	[SerializeField] bool m_hidden;
	[SerializeField] bool m_hidCollider;
	[NonSerialized] bool m_managed;
	[NonSerialized] Mesh m_mesh;

	public bool managed { get { return m_managed; } set { m_managed = value; } }
	public Color Color { get { return color; } set { SetColor(value); } }

	protected virtual void Awake() { SpriteMesh.Ensure(gameObject, ref m_mesh); UpdateMesh(); }
	protected virtual void Start() { UpdateMesh(); }

	public virtual void SetSize(float w, float h)
	{
		width = w;
		height = h;
		UpdateMesh();
	}

	public virtual void SetColor(Color c) { color = c; }
	public void SetOffset(Vector3 o) { offset = o; UpdateMesh(); }
	public void UpdateCamera() { UpdateMesh(); }
	public void Unclip() { }

	// Hidden: the renderer is off, and a control's collider too (it no longer takes the pointer).
	public virtual void Hide(bool tf)
	{
		m_hidden = tf;
		Renderer r = GetComponent<Renderer>();
		if (r != null) r.enabled = !tf;
		if (!(this is AutoSpriteControlBase)) return;
		Collider c = GetComponent<Collider>();
		if (c == null) return;
		if (tf && c.enabled) { c.enabled = false; m_hidCollider = true; }
		else if (!tf && m_hidCollider) { c.enabled = true; m_hidCollider = false; }
	}

	public bool IsHidden() { return m_hidden; }

	protected void UpdateMesh() { SpriteMesh.Quad(gameObject, m_mesh, width, height, offset); }
}

public class SpriteBase : SpriteRoot { }

public class SimpleSprite : SpriteRoot { }

// A sprite with named animations: PlayAnim by index or name keeps the one playing.
public class AutoSpriteBase : SpriteBase
{
	public string[] animations = new string[0];
	public int defaultAnim = -1;

	[NonSerialized] int m_animIndex = -1;
	[NonSerialized] string m_animName = "";

	public string CurAnimName { get { return m_animName; } }
	public bool IsAnimating() { return m_animIndex >= 0 || m_animName != ""; }

	protected override void Start()
	{
		base.Start();
		if (!IsAnimating() && defaultAnim >= 0) PlayAnim(defaultAnim);
	}

	public void PlayAnim(int index)
	{
		m_animIndex = index;
		m_animName = animations != null && index >= 0 && index < animations.Length ? animations[index] ?? "" : "";
	}

	public void PlayAnim(string name)
	{
		m_animIndex = animations != null ? Array.IndexOf(animations, name) : -1;
		m_animName = name ?? "";
	}

}

public class PackedSprite : AutoSpriteBase { }

public class AutoSprite : AutoSpriteBase { }

public class SpriteText : MonoBehaviour
{
	public enum Anchor_Pos { Upper_Left, Upper_Center, Upper_Right, Middle_Left, Middle_Center, Middle_Right, Lower_Left, Lower_Center, Lower_Right }

	public string text = "";
	public float characterSize = 1f;
	public float lineSpacing = 1.1f;
	public float maxWidth;
	public Anchor_Pos anchor = Anchor_Pos.Upper_Left;
	public Color color = Color.white;
	public Camera renderCamera;

	[SerializeField] bool m_hidden;
	[NonSerialized] Mesh m_mesh;

	public string Text { get { return text; } set { text = value ?? ""; UpdateMesh(); } }
	public Color Color { get { return color; } set { SetColor(value); } }

	protected virtual void Awake() { SpriteMesh.Ensure(gameObject, ref m_mesh); UpdateMesh(); }
	protected virtual void Start() { UpdateMesh(); }

	public void SetCharacterSize(float size) { characterSize = size; UpdateMesh(); }
	public void SetColor(Color c) { color = c; }
	public void UpdateCamera() { UpdateMesh(); }

	public void Hide(bool tf)
	{
		m_hidden = tf;
		Renderer r = GetComponent<Renderer>();
		if (r != null) r.enabled = !tf;
	}

	public bool IsHidden() { return m_hidden; }

	// The text's box: characters half as wide as high, lines wrapped at maxWidth, placed by the anchor.
	void UpdateMesh()
	{
		string[] lines = text.Replace("\r", "").Split('\n');
		float w = 0f;
		int count = 0;
		foreach (string l in lines)
		{
			float lw = l.Length * characterSize * 0.5f;
			int wraps = maxWidth > 0f && lw > maxWidth ? Mathf.CeilToInt(lw / maxWidth) : 1;
			w = Mathf.Max(w, maxWidth > 0f ? Mathf.Min(lw, maxWidth) : lw);
			count += wraps;
		}
		float h = text.Length == 0 ? 0f : characterSize * (1f + (count - 1) * lineSpacing);
		int column = (int)anchor % 3, row = (int)anchor / 3;
		Vector3 center = new Vector3(column == 0 ? w * 0.5f : column == 1 ? 0f : -w * 0.5f, row == 0 ? -h * 0.5f : row == 1 ? 0f : h * 0.5f, 0f);
		SpriteMesh.Quad(gameObject, m_mesh, w, h, center);
	}
}

// SpriteManager 2's batching manager: here only the list of the sprites it holds.
public class SpriteManager : MonoBehaviour
{
	[NonSerialized] readonly List<SpriteRoot> m_sprites = new List<SpriteRoot>();

	public void AddSprite(SpriteRoot sprite) { if (sprite != null && !m_sprites.Contains(sprite)) m_sprites.Add(sprite); }
	public void RemoveSprite(SpriteRoot sprite) { m_sprites.Remove(sprite); }
}

// The renderer and quad mesh a sprite or text keeps (none on an object that shows a TextMesh).
static class SpriteMesh
{
	internal static void Ensure(GameObject go, ref Mesh mesh)
	{
		if (go.GetComponent<Renderer>() == null)
			go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Sprites/Default"));
		if (go.GetComponent<TextMesh>() != null) return;
		if (go.GetComponent<MeshFilter>() == null) go.AddComponent<MeshFilter>();
		mesh = new Mesh { name = go.name + " sprite" };
	}

	// A quad of w x h around center; the filter shows it once it has a size (until then a new collider keeps its default box).
	internal static void Quad(GameObject go, Mesh mesh, float w, float h, Vector3 center)
	{
		if (mesh == null) return;
		float x = w * 0.5f, y = h * 0.5f;
		mesh.vertices = new[] { center + new Vector3(-x, -y, 0f), center + new Vector3(-x, y, 0f), center + new Vector3(x, y, 0f), center + new Vector3(x, -y, 0f) };
		mesh.triangles = new[] { 0, 1, 2, 0, 2, 3 };
		MeshFilter mf = go.GetComponent<MeshFilter>();
		if (mf != null) mf.sharedMesh = w > 0f || h > 0f ? mesh : null;
	}
}
