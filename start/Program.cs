using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's program: sets the screen, registers the scenes, starts "Menu" and runs the player loop on the input
/// commands read from a file or standard input.
/// Usage: Game [--screen WxH] [--fullscreen] [--background NAME] [COMMANDS_FILE]
/// </summary>
public static class Program
{
	/// <summary>The background kind the scene set-ups build (--background NAME); null means each scene's default.</summary>
	public static string Background { get; private set; }

	public static int Main(string[] args)
	{
		int width = 1280;
		int height = 720;
		bool fullScreen = false;
		string commandsPath = null;
		for (int i = 0; i < args.Length; i++) {
			string arg = args[i];
			if (arg == "--screen" && i + 1 < args.Length && TryParseSize(args[i + 1], out width, out height)) {
				i++;
			} else if (arg == "--fullscreen") {
				fullScreen = true;
			} else if (arg == "--background" && i + 1 < args.Length) {
				Background = args[++i];
			} else if (!arg.StartsWith("--") && commandsPath == null) {
				commandsPath = arg;
			} else {
				Console.Error.WriteLine("Usage: Game [--screen WxH] [--fullscreen] [--background NAME] [COMMANDS_FILE]");
				return 2;
			}
		}

		Engine.SetScreen(width, height, fullScreen);
		Scenes.Register();
		Engine.LoadScene("Menu");

		using (TextReader input = commandsPath == null ? Console.In : new StreamReader(commandsPath)) {
			Engine.Run(input, Console.Out);
		}
		return 0;
	}

	static bool TryParseSize(string text, out int width, out int height)
	{
		width = height = 0;
		string[] parts = text.ToLowerInvariant().Split('x');
		return parts.Length == 2
			&& int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out width)
			&& int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out height)
			&& width > 0 && height > 0;
	}
}
