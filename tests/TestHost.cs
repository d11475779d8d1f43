// Starts the program's host in-process, with HOME and the data folders pointed at a fresh temporary folder.
using System;
using System.IO;
using MouseCraftPlayer;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace MouseCraftTests
{
	public static class TestHost
	{
		public static Host Start(params string[] script)
		{
			string root = Path.Combine(Path.GetTempPath(), "mousecraft-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(root);
			Environment.SetEnvironmentVariable("HOME", root);
			Engine.DataPath = Directory.CreateDirectory(Path.Combine(root, "Data")).FullName;
			Engine.PersistentDataPath = Directory.CreateDirectory(Path.Combine(root, "Persistent")).FullName;
			Host host = new Host(TextWriter.Null);
			host.Start();
			foreach (string line in script) host.Execute(line);
			return host;
		}
	}
}
