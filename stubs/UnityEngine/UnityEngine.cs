// Stand-in for the Unity engine: only the members that src/GooglePlay.cs calls.
using System;
using System.IO;

namespace UnityEngine {

	public static class Debug {

		public static void Log(object message)
		{
			Console.WriteLine (message);
		}
	}

	public static class Application {

		// The open project's Assets folder, absolute and with forward slashes, as Unity gives it.
		public static string dataPath {
			get { return Path.Combine (Directory.GetCurrentDirectory (), "Assets").Replace ("\\", "/"); }
		}
	}
}
