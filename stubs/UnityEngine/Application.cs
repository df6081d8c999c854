// Stand-in for the Unity engine: Application (platform, level loading, quitting, browser calls printed)
using System;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXPlayer = 1,
		WindowsPlayer = 2,
		Android = 11,
		LinuxPlayer = 13
	}

	public static class Application
	{
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isWebPlayer { get { return false; } }
		public static bool isMobilePlatform { get { return Engine.Mobile; } }
		public static RuntimePlatform platform { get { return Engine.Mobile ? RuntimePlatform.Android : RuntimePlatform.LinuxPlayer; } }

		public static string loadedLevelName { get; internal set; } = "";

		// The level loads at the end of the frame.
		public static void LoadLevel(string name) { PlayerLoop.pendingLevel = name; }

		public static void Quit() { Engine.QuitRequested = true; }

		/// <summary>
		/// Prints the URL to standard output instead of opening it in the browser as Unity does;
		/// ExternalEval and ExternalCall below also only print.
		/// </summary>
		public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL: " + url); }

		public static void ExternalEval(string script) { Console.Out.WriteLine("ExternalEval: " + script); }

		public static void ExternalCall(string functionName, params object[] args)
		{
			Console.Out.WriteLine("ExternalCall: " + functionName + "(" + string.Join(", ", args) + ")");
		}
	}
}
