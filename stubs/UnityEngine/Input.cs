// Stand-in for UnityEngine.Input (Unity is not available on .NET): the program's scripted device sets the pointer,
// buttons, keys and typed text between frames; named buttons and axes come from the project's input table.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>One entry of the project's input table (Edit > Project Settings > Input in Unity).</summary>
	public sealed class InputAxis
	{
		public enum AxisType { KeyOrMouseButton, MouseMovement }
		public string name;
		public string positiveButton = "", negativeButton = "", altPositiveButton = "", altNegativeButton = "";
		public AxisType type = AxisType.KeyOrMouseButton;
		public int axis;
		public float sensitivity = 1f;

		public InputAxis(string name, string positive, string negative = "", string altPositive = "", string altNegative = "")
		{
			this.name = name; positiveButton = positive; negativeButton = negative;
			altPositiveButton = altPositive; altNegativeButton = altNegative;
		}
		public static InputAxis Mouse(string name, int axis, float sensitivity)
		{
			return new InputAxis(name, "") { type = AxisType.MouseMovement, axis = axis, sensitivity = sensitivity };
		}
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_frame = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_previous = new HashSet<KeyCode>();
		static readonly Dictionary<string, List<InputAxis>> s_axes = new Dictionary<string, List<InputAxis>>();
		static Vector3 s_mouse, s_frameMouse, s_previousMouse;
		static float s_scroll, s_frameScroll;
		static string s_typed = "", s_frameTyped = "";

		#region DEVICE
		/// <summary>The project's input table, handed in by the start.</summary>
		public static void SetAxes(IEnumerable<InputAxis> axes)
		{
			s_axes.Clear();
			foreach (InputAxis a in axes)
			{
				if (!s_axes.ContainsKey(a.name)) s_axes[a.name] = new List<InputAxis>();
				s_axes[a.name].Add(a);
			}
		}
		public static void DeviceMouse(float x, float y) { s_mouse = new Vector3(x, y, 0f); }
		public static void DeviceKey(KeyCode key, bool down) { if (down) s_held.Add(key); else s_held.Remove(key); }
		public static void DeviceButton(int button, bool down) { DeviceKey(KeyCode.Mouse0 + button, down); }
		public static void DeviceType(string text) { s_typed += text; }

		internal static void Reset()
		{
			s_held.Clear(); s_frame.Clear(); s_previous.Clear();
			s_mouse = s_frameMouse = s_previousMouse = Vector3.zero;
			s_scroll = s_frameScroll = 0f; s_typed = s_frameTyped = "";
		}

		internal static void BeginFrame()
		{
			s_previous = s_frame;
			s_frame = new HashSet<KeyCode>(s_held);
			s_previousMouse = s_frameMouse;
			s_frameMouse = s_mouse;
			s_frameScroll = s_scroll; s_scroll = 0f;
			s_frameTyped = s_typed; s_typed = "";
		}
		#endregion

		#region KEYS
		public static Vector3 mousePosition { get { return s_frameMouse; } }
		public static bool anyKeyDown { get { return s_frame.Any(k => !s_previous.Contains(k)); } }
		public static string inputString { get { return s_frameTyped; } }

		public static bool GetKey(KeyCode key) { return s_frame.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_frame.Contains(key) && !s_previous.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !s_frame.Contains(key) && s_previous.Contains(key); }
		public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
		#endregion

		#region AXES
		static List<InputAxis> Axes(string name)
		{
			if (!s_axes.TryGetValue(name, out List<InputAxis> list))
				throw new ArgumentException("Input Axis " + name + " is not setup.\n To change the input settings use: Edit -> Project Settings -> Input");
			return list;
		}

		static IEnumerable<KeyCode> Positive(string name)
		{
			return Axes(name).SelectMany(a => new[] { a.positiveButton, a.altPositiveButton }).Where(s => s != "").Select(KeyFromName);
		}

		/// <summary>
		/// GetAxis returns the raw value here, so a key axis jumps straight between -1, 0 and 1.
		/// Unity's GetAxis smooths keyboard and joystick axes by their gravity and sensitivity
		/// settings.
		/// </summary>
		public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }
		public static float GetAxisRaw(string axisName)
		{
			float value = 0f;
			foreach (InputAxis a in Axes(axisName))
			{
				float v;
				if (a.type == InputAxis.AxisType.MouseMovement)
					v = (a.axis == 0 ? s_frameMouse.x - s_previousMouse.x : a.axis == 1 ? s_frameMouse.y - s_previousMouse.y : s_frameScroll) * a.sensitivity;
				else
					v = (Held(a.positiveButton) || Held(a.altPositiveButton) ? 1f : 0f) - (Held(a.negativeButton) || Held(a.altNegativeButton) ? 1f : 0f);
				if (Math.Abs(v) > Math.Abs(value)) value = v;
			}
			return value;
		}
		static bool Held(string button) { return button != "" && GetKey(KeyFromName(button)); }

		public static bool GetButton(string buttonName) { return Positive(buttonName).Any(GetKey); }
		public static bool GetButtonDown(string buttonName) { return Positive(buttonName).Any(GetKeyDown); }
		public static bool GetButtonUp(string buttonName) { return Positive(buttonName).Any(GetKeyUp); }

		/// <summary>A key by its input-table name ("a", "left", "mouse 0", "return", "joystick button 0") or its KeyCode name.</summary>
		public static KeyCode KeyFromName(string name)
		{
			string n = name.Trim().ToLowerInvariant();
			if (n.StartsWith("mouse ")) return KeyCode.Mouse0 + int.Parse(n.Substring(6));
			if (n.StartsWith("joystick button ")) return KeyCode.JoystickButton0 + int.Parse(n.Substring(16));
			if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return KeyCode.Alpha0 + (n[0] - '0');
			switch (n)
			{
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "enter": return KeyCode.KeypadEnter;
				case "left shift": return KeyCode.LeftShift;
				case "right shift": return KeyCode.RightShift;
				case "left ctrl": return KeyCode.LeftControl;
				case "right ctrl": return KeyCode.RightControl;
				case "left alt": return KeyCode.LeftAlt;
				case "right alt": return KeyCode.RightAlt;
				case "page up": return KeyCode.PageUp;
				case "page down": return KeyCode.PageDown;
			}
			if (Enum.TryParse(n.Replace(" ", ""), true, out KeyCode key)) return key;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}
		#endregion
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
		JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
		JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11,
	}
}
