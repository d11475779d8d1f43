// Stand-in for Unity's physics queries (Unity is not available on .NET): colliders, Physics.Raycast and
// Collider.Raycast with layer masks, the layer table, OnMouse* messages to the collider under the pointer through the
// cameras, and OnTriggerEnter when colliders start to overlap and one side has a Rigidbody. No rigid-body simulation.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		/// <summary>
		/// This is always the collider's own transform here. Unity's RaycastHit.transform gives the
		/// Transform of the hit collider's Rigidbody when there is one, and that can be a parent's.
		/// </summary>
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public struct LayerMask
	{
		static readonly string[] s_names = new string[32];
		int m_mask;

		public int value { get { return m_mask; } set { m_mask = value; } }
		public static implicit operator int(LayerMask mask) { return mask.m_mask; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { m_mask = intVal }; }

		/// <summary>The project's layer names, handed in by the start (index = layer).</summary>
		public static void SetLayerNames(string[] names)
		{
			for (int i = 0; i < 32; i++) s_names[i] = i < names.Length ? names[i] ?? "" : "";
		}
		public static int NameToLayer(string layerName) { return Array.IndexOf(s_names, layerName); }
		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
			return mask;
		}
	}

	public class Collider : Component
	{
		bool m_enabled = true;
		public bool isTrigger;

		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		public Rigidbody attachedRigidbody { get { return gameObject?.GetComponentInParent<Rigidbody>(); } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = default(RaycastHit);
			if (!Hit(ray, out float d, out Vector3 normal) || d > distance) return false;
			hitInfo = new RaycastHit { collider = this, distance = d, point = ray.GetPoint(d), normal = normal };
			return true;
		}

		internal virtual bool Hit(Ray ray, out float distance, out Vector3 normal)
		{
			normal = Vector3.zero;
			return bounds.IntersectRay(ray, out distance);
		}

		internal bool Live { get { return m_enabled && !m_destroyed && gameObject != null && !gameObject.m_isPrefab && gameObject.activeInHierarchy; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		bool m_fitted;

		public BoxCollider() { }

		// A new box fits the object's mesh, or its renderer's bounds.
		internal void Fit()
		{
			if (m_fitted || gameObject == null) return;
			m_fitted = true;
			MeshFilter mf = GetComponent<MeshFilter>();
			if (mf != null && mf.sharedMesh != null) { Bounds b = mf.sharedMesh.bounds; center = b.center; size = b.size; return; }
			Renderer r = GetComponent<Renderer>();
			if (r == null) return;
			Bounds wb = r.bounds;
			Vector3 s = transform.lossyScale;
			center = transform.InverseTransformPoint(wb.center);
			size = new Vector3(Div(wb.size.x, s.x), Div(wb.size.y, s.y), Div(wb.size.z, s.z));
		}
		static float Div(float a, float b) { return b == 0f ? 0f : Mathf.Abs(a / b); }

		public override Bounds bounds
		{
			get
			{
				Matrix4x4 m = transform.localToWorldMatrix;
				Bounds b = new Bounds(m.MultiplyPoint3x4(center), Vector3.zero);
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
					b.Encapsulate(m.MultiplyPoint3x4(corner));
				}
				return b;
			}
		}

		internal override bool Hit(Ray ray, out float distance, out Vector3 normal)
		{
			Matrix4x4 toLocal = transform.worldToLocalMatrix;
			Vector3 o = toLocal.MultiplyPoint3x4(ray.origin);
			Vector3 d = toLocal.MultiplyVector(ray.direction);
			normal = Vector3.zero;
			distance = 0f;
			if (d == Vector3.zero) return false;	// a box scaled to nothing can't be hit
			if (!new Bounds(center, size).IntersectRay(new Ray(o, d), out float localDistance)) return false;
			Vector3 localHit = o + d.normalized * localDistance;
			Vector3 hit = transform.TransformPoint(localHit);
			distance = Vector3.Distance(ray.origin, hit);
			Vector3 rel = localHit - center;
			Vector3 n = new Vector3(Face(rel.x, size.x), Face(rel.y, size.y), Face(rel.z, size.z));
			normal = transform.TransformDirection(n).normalized;
			return true;
		}
		static float Face(float r, float s) { return s > 0f && Mathf.Abs(Mathf.Abs(r) - s * 0.5f) < 1e-3f * Mathf.Max(1f, s) ? Mathf.Sign(r) : 0f; }
	}

	public class Rigidbody : Component
	{
		public bool isKinematic;
		public float mass = 1f;
		public Vector3 velocity;
		bool m_sleeping;

		public void WakeUp() { m_sleeping = false; }
		public void AddForce(Vector3 force) { if (!isKinematic) velocity += force / Mathf.Max(mass, 1e-6f) * Time.fixedDeltaTime; }
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius) { AddExplosionForce(explosionForce, explosionPosition, explosionRadius, 0f); }
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
		{
			Vector3 dir = transform.position - explosionPosition;
			if (explosionRadius > 0f && dir.magnitude > explosionRadius) return;
			// Here the full force is applied anywhere within the radius, and upwardsModifier is
			// added to the push direction. In Unity the force falls off with distance from the
			// centre, and upwardsModifier shifts the apparent explosion position downward instead.
			AddForce((dir.normalized + Vector3.up * upwardsModifier) * explosionForce);
		}
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		static readonly HashSet<(Collider, Collider)> s_overlaps = new HashSet<(Collider, Collider)>();

		internal static IEnumerable<Collider> LiveColliders()
		{
			return Object.FindObjectsOfType<Collider>().Where(c => c.Live);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, float distance) { return Raycast(ray, out RaycastHit hit, distance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, float distance, int layerMask) { return Raycast(ray, out RaycastHit hit, distance, layerMask); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
			return hits.Length > 0;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask);
		}

		/// <summary>Every hit along the ray, the nearest first.</summary>
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in LiveColliders())
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out RaycastHit hit, distance)) hits.Add(hit);
			// Nearest-first order holds in this stub. Unity's RaycastAll returns its hits in no
			// guaranteed order.
			return hits.OrderBy(h => h.distance).ToArray();
		}
		public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, Mathf.Infinity, DefaultRaycastLayers); }

		#region TRIGGERS
		// After each fixed step: OnTriggerEnter to both sides of each pair that starts to overlap (one side a trigger,
		// one side with a Rigidbody).
		internal static void UpdateTriggers()
		{
			Collider[] all = LiveColliders().ToArray();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			foreach (Collider a in all)
			{
				if (a.attachedRigidbody == null) continue;
				Bounds ba = a.bounds;
				foreach (Collider b in all)
				{
					if (ReferenceEquals(a, b) || !(a.isTrigger || b.isTrigger) || a.transform.root == b.transform.root && a.attachedRigidbody == b.attachedRigidbody) continue;
					// Overlap is tested on axis-aligned world bounds, so rotated boxes can count
					// as touching here while their shapes do not. Unity tests the real collider
					// shapes.
					if (!ba.Intersects(b.bounds)) continue;
					var pair = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
					now.Add(pair);
				}
			}
			// Only OnTriggerEnter is sent here. Unity also sends OnTriggerStay each step while a
			// pair overlaps, and OnTriggerExit when the pair parts.
			foreach (var pair in now)
			{
				if (s_overlaps.Contains(pair)) continue;
				if (pair.Item1.Live && pair.Item2.Live) pair.Item1.gameObject.SendMessage("OnTriggerEnter", pair.Item2, SendMessageOptions.DontRequireReceiver);
				if (pair.Item1.Live && pair.Item2.Live) pair.Item2.gameObject.SendMessage("OnTriggerEnter", pair.Item1, SendMessageOptions.DontRequireReceiver);
			}
			s_overlaps.Clear();
			s_overlaps.UnionWith(now);
		}
		#endregion

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Hook()
		{
			Engine.AfterFixedUpdate += UpdateTriggers;
			Engine.BeforeUpdate += MouseEvents.Send;
			Engine.OnReset += () => { s_overlaps.Clear(); MouseEvents.Clear(); };
			LayerMask.SetLayerNames(new[] { "Default", "TransparentFX", "Ignore Raycast", "", "Water" });
		}
	}

	/// <summary>The OnMouse* messages, before Update: the collider under the pointer through the cameras, highest depth first.</summary>
	public static class MouseEvents
	{
		static GameObject s_over, s_down;

		internal static void Clear() { s_over = s_down = null; }

		/// <summary>The first collider under a screen point, and the camera that sees it.</summary>
		public static Collider Pick(Vector3 screenPoint, out Camera camera)
		{
			foreach (Camera cam in Camera.allCameras.OrderByDescending(c => c.depth))
			{
				if (!cam.pixelRect.Contains(screenPoint)) continue;
				Ray ray = cam.ScreenPointToRay(screenPoint);
				int mask = cam.cullingMask & Physics.DefaultRaycastLayers;
				RaycastHit[] hits = Physics.RaycastAll(ray, cam.farClipPlane, mask);
				if (hits.Length > 0) { camera = cam; return hits[0].collider; }
			}
			camera = null;
			return null;
		}

		internal static void Send()
		{
			Collider hit = Pick(Input.mousePosition, out Camera cam);
			GameObject over = hit != null ? hit.gameObject : null;
			if (!ReferenceEquals(over, s_over))
			{
				if (s_over) Message(s_over, "OnMouseExit");
				s_over = over;
				if (over) Message(over, "OnMouseEnter");
			}
			if (s_over) Message(s_over, "OnMouseOver");
			if (Input.GetMouseButtonDown(0) && s_over) { s_down = s_over; Message(s_down, "OnMouseDown"); }
			else if (Input.GetMouseButton(0) && s_down) Message(s_down, "OnMouseDrag");
			if (Input.GetMouseButtonUp(0) && s_down)
			{
				GameObject down = s_down;
				s_down = null;
				Message(down, "OnMouseUp");
				if (ReferenceEquals(down, s_over) && down) Message(down, "OnMouseUpAsButton");
			}
		}

		static void Message(GameObject go, string name)
		{
			if (!go || !go.activeInHierarchy) return;
			foreach (Component c in go.m_components.ToArray())
				if (c is MonoBehaviour mb && mb.enabled && !mb.m_destroyed) Messages.Call(mb, name);
		}
	}
}
