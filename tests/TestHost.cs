// Starts the program's host in-process, with HOME (and its Documents folder, where the game keeps its files) and the
// data folders pointed at a fresh temporary folder.
using System;
using System.IO;
using MouseCraftPlayer;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace MouseCraftTests
{
	public static class TestHost
	{
		public static string NewHome()
		{
			// Each call gets its own folder, so one test's saves and settings never reach another.
			// Documents is made because the game keeps its files there.
			string home = Path.Combine(Path.GetTempPath(), "mousecraft-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(home, "Documents"));
			return home;
		}

		public static Host Start(params string[] script) { return StartIn(NewHome(), script); }

		/// <summary>Starts the program again in the same home, as a player starting the game a second time.</summary>
		public static Host StartIn(string home, params string[] script)
		{
			// HOME and the Engine paths are set for the whole process, which is why the tests run
			// one at a time.
			Environment.SetEnvironmentVariable("HOME", home);
			Engine.DataPath = Directory.CreateDirectory(Path.Combine(home, "Data")).FullName;
			Engine.PersistentDataPath = Directory.CreateDirectory(Path.Combine(home, "Persistent")).FullName;
			Host host = new Host(TextWriter.Null);
			host.Start();
			Run(host, script);
			return host;
		}

		public static void Run(Host host, params string[] script)
		{
			foreach (string line in script) host.Execute(line);
		}

		/// <summary>From the start to the main menu: the launcher's Launch, the logo skipped.</summary>
		public static readonly string[] ToMenu = { "wait 1", "click Launch", "wait 2", "key Space", "wait 3.5" };

		/// <summary>Runs frames until the condition holds, and fails if it never does.</summary>
		public static void Until(Host host, Func<bool> done, int maxFrames = 3600)
		{
			for (int i = 0; i < maxFrames && !done(); i++) host.Frames(1);
			Xunit.Assert.True(done());
		}
	}
}
