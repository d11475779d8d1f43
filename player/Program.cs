// The program: builds the first scene and runs the script device from a file or standard input.
using System;
using System.IO;

namespace MouseCraftPlayer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			UnityEngine.Engine.DataPath = Environment.GetEnvironmentVariable("MOUSECRAFT_DATA") ?? UnityEngine.Engine.DataPath;
			UnityEngine.Engine.PersistentDataPath = Environment.GetEnvironmentVariable("MOUSECRAFT_PERSISTENT") ?? UnityEngine.Engine.PersistentDataPath;
			Directory.CreateDirectory(UnityEngine.Engine.DataPath);
			Directory.CreateDirectory(UnityEngine.Engine.PersistentDataPath);
			Host host = new Host(Console.Out);
			host.Start();
			using (TextReader script = args.Length > 0 ? File.OpenText(args[0]) : Console.In)
				host.Run(script);
			return 0;
		}
	}
}
