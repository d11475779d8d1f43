// The text "screen": the visible texts and clickable objects with their screen positions, through the cameras
// that draw their layers.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

namespace MouseCraftPlayer
{
	public static class ScreenView
	{
		static readonly string[] MouseMessages = { "OnMouseDown", "OnMouseUp", "OnMouseUpAsButton", "OnMouseEnter", "OnMouseOver", "OnMouseDrag" };

		public static string PathOf(Transform t)
		{
			return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
		}

		/// <summary>Where a world point shows: through the highest camera that draws the layer and has it in view.</summary>
		static bool OnScreen(Vector3 world, int layer, out Vector3 screen)
		{
			foreach (Camera cam in Camera.allCameras.OrderByDescending(c => c.depth))
			{
				if ((cam.cullingMask & (1 << layer)) == 0) continue;
				Vector3 v = cam.WorldToViewportPoint(world);
				if (v.z < cam.nearClipPlane || v.z > cam.farClipPlane || v.x < 0f || v.x > 1f || v.y < 0f || v.y > 1f) continue;
				screen = cam.ViewportToScreenPoint(v);
				return true;
			}
			screen = Vector3.zero;
			return false;
		}

		static bool IsClickable(Collider c)
		{
			foreach (MonoBehaviour mb in c.GetComponents<MonoBehaviour>())
				for (System.Type t = mb.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (string m in MouseMessages)
						if (t.GetMethod(m, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly) != null)
							return true;
			return false;
		}

		/// <summary>The visible clickable objects: a collider under the pointer at its own screen point, with a script that answers the pointer
		/// (or an enabled, shown EZ GUI control that the UIManager finds there, itself or a part of it).</summary>
		public static IEnumerable<KeyValuePair<Collider, Vector3>> Clickables()
		{
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.enabled) continue;
				IUIObject control = UIManager.ControlOf(c);
				if (control != null)
				{
					if (!control.controlIsEnabled || control.IsHidden() || !OnScreen(c.bounds.center, c.gameObject.layer, out Vector3 q)) continue;
					IUIObject hit = UIManager.ControlAt(q);
					if (hit != null && hit.transform.IsChildOf(control.transform)) yield return new KeyValuePair<Collider, Vector3>(c, q);
					continue;
				}
				if (!IsClickable(c) || !OnScreen(c.bounds.center, c.gameObject.layer, out Vector3 p)) continue;
				if (MouseEvents.Pick(p, out Camera cam) == c) yield return new KeyValuePair<Collider, Vector3>(c, p);
			}
		}

		// A control's state after its name: a toggle's state, a slider's value, a radio button's value, a text field's text.
		static string ControlState(Collider c)
		{
			switch (UIManager.ControlOf(c))
			{
				case UIStateToggleBtn t: return " [" + t.StateName + "]";
				case UISlider s: return " [" + s.Value.ToString("0.00", CultureInfo.InvariantCulture) + "]";
				case UIRadioBtn r: return r.Value ? " [on]" : " [off]";
				case UITextField f: return " \"" + f.text.Replace("\n", "\\n") + "\"";
				default: return "";
			}
		}

		/// <summary>The screen point of a visible clickable object, by name or path.</summary>
		public static Vector3? PointOf(string nameOrPath)
		{
			foreach (var pair in Clickables())
			{
				string path = PathOf(pair.Key.transform);
				if (pair.Key.name == nameOrPath || path == nameOrPath || path.EndsWith("/" + nameOrPath)) return pair.Value;
			}
			return null;
		}

		public static void Describe(StringBuilder sb)
		{
			List<(Vector3, string)> lines = new List<(Vector3, string)>();
			foreach (TextMesh tm in Object.FindObjectsOfType<TextMesh>())
			{
				Renderer r = tm.renderer;
				Vector3 scale = tm.transform.lossyScale;
				if (r == null || !r.enabled || string.IsNullOrEmpty(tm.text) || scale.x == 0f || scale.y == 0f) continue;
				if (!OnScreen(tm.transform.position, tm.gameObject.layer, out Vector3 p)) continue;
				lines.Add((p, "text \"" + tm.text.Replace("\n", "\\n") + "\"" + At(p)));
			}
			foreach (SpriteText st in Object.FindObjectsOfType<SpriteText>())
			{
				Renderer r = st.renderer;
				if (st.IsHidden() || r != null && !r.enabled || string.IsNullOrEmpty(st.Text) || !OnScreen(st.transform.position, st.gameObject.layer, out Vector3 p)) continue;
				lines.Add((p, "text \"" + st.Text.Replace("\n", "\\n") + "\"" + At(p)));
			}
			foreach (var pair in Clickables())
				lines.Add((pair.Value, "button " + pair.Key.name + ControlState(pair.Key) + At(pair.Value)));
			foreach (var line in lines.OrderByDescending(l => Mathf.Round(l.Item1.y)).ThenBy(l => l.Item1.x))
				sb.AppendLine(line.Item2);
		}

		static string At(Vector3 p) { return string.Format(CultureInfo.InvariantCulture, " at {0:0},{1:0}", p.x, p.y); }
	}
}
