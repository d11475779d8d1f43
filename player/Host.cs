// The program's host: plays Unity's part. It builds the first scene, runs frames of 1/60 s, feeds the scripted
// input device and prints what a player would see. Tests drive the same host in-process.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace MouseCraftPlayer
{
	/// <summary>
	/// Engine and Input are used through static members, so every Host drives the same game, and
	/// Start resets it for all of them.
	/// </summary>
	public sealed class Host
	{
		readonly TextWriter m_out;

		public Host(TextWriter output) { m_out = output; }

		public bool Quit { get { return Engine.HasQuit; } }

		/// <summary>Resets the engine, registers the scenes and loads the first one.</summary>
		public void Start()
		{
			// Plain log lines print as they are; any other type is put in front, e.g. "Error:
			// ...".
			Engine.LogHandler = (type, msg) => m_out.WriteLine(type == LogType.Log ? msg : type + ": " + msg);
			Engine.Reset();
			Scenes.Startup.Register();
			Engine.LoadScene(Scenes.Startup.FirstScene);
		}

		public void Frames(int n)
		{
			// Stops as soon as the game quits; a count of zero or less runs no frame.
			for (int i = 0; i < n && !Engine.HasQuit; i++) Engine.Step();
		}

		/// <summary>Runs the script's commands until the input ends or the game quits.</summary>
		public void Run(TextReader script)
		{
			string line;
			// The quit check comes first, so no line is read after the game has quit.
			while (!Engine.HasQuit && (line = script.ReadLine()) != null)
				Execute(line);
		}

		/// <summary>One command of the script device.</summary>
		public void Execute(string line)
		{
			int hash = line.IndexOf('#');
			// A '#' ends the command even inside an argument.
			if (hash >= 0) line = line.Substring(0, hash);
			line = line.Trim();
			if (line.Length == 0) return;
			// A null separator array splits on white space; the count of 2 keeps the rest as one
			// argument, so "type a b" gives the argument "a b".
			string[] parts = line.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
			string arg = parts.Length > 1 ? parts[1].Trim() : "";
			try
			{
				switch (parts[0].ToLowerInvariant())
				{
					// With frames of 1/60 s, "wait 0.5" runs 30 frames; Math.Round rounds halves
					// to even.
					case "wait": Frames((int)Math.Round(Num(arg) / Engine.FrameTime)); break;
					case "frames": Frames(int.Parse(arg)); break;
					case "mouse": MoveTo(arg); Frames(1); break;
					case "press": Input.DeviceButton(int.Parse(arg), true); Frames(1); break;
					case "release": Input.DeviceButton(int.Parse(arg), false); Frames(1); break;
					case "click": Click(arg); break;
					case "key": Input.DeviceKey(Key(arg), true); Frames(1); Input.DeviceKey(Key(arg), false); Frames(1); break;
					case "keydown": Input.DeviceKey(Key(arg), true); Frames(1); break;
					case "keyup": Input.DeviceKey(Key(arg), false); Frames(1); break;
					case "type": Input.DeviceType(arg); Frames(1); break;
					case "screen": m_out.Write(Screen()); break;
					case "quit": Application.Quit(); Frames(1); break;
					default: m_out.WriteLine("unknown command: " + line); break;
				}
			}
			catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException || e is IndexOutOfRangeException)
			{
				m_out.WriteLine("bad command: " + line + " (" + e.Message + ")");
			}
		}

		static float Num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
		static KeyCode Key(string s) { return Input.KeyFromName(s); }

		void MoveTo(string arg)
		{
			string[] xy = arg.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			Input.DeviceMouse(Num(xy[0]), Num(xy[1]));
		}

		void Click(string arg)
		{
			string[] xy = arg.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
				&& float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
				Input.DeviceMouse(x, y);
			else
			{
				Vector3? p = ScreenView.PointOf(arg);
				if (p == null) { m_out.WriteLine("click: no visible clickable object " + arg); return; }
				Input.DeviceMouse(p.Value.x, p.Value.y);
			}
			// A click takes three frames: the move, the press and the release get one each.
			Frames(1);
			Input.DeviceButton(0, true); Frames(1);
			Input.DeviceButton(0, false); Frames(1);
		}

		/// <summary>What a player would see: the scene, the screen and cursor, the visible texts and clickable objects.</summary>
		public string Screen()
		{
			StringBuilder sb = new StringBuilder();
			Vector3 m = Input.mousePosition;
			sb.AppendLine("scene: " + Application.loadedLevelName);
			sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "screen: {0}x{1} cursor: {2:0},{3:0}", UnityEngine.Screen.width, UnityEngine.Screen.height, m.x, m.y));
			ScreenView.Describe(sb);
			return sb.ToString();
		}
	}
}
