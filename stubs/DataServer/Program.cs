// Stand-in for the game's web server (server.php, mail.php): the command line, runs until stdin closes or Ctrl+C.
using System;
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// Parses --port and repeated --data key=value arguments, runs a DataServer with them and blocks
/// until standard input closes or Ctrl+C; bad arguments exit with 2.
/// </summary>
internal static class Program
{
	private static int Main(string[] args)
	{
		int port = 5080;
		var data = new Dictionary<string, string>();
		for (int i = 0; i < args.Length; i++) {
			string value = i + 1 < args.Length ? args[i + 1] : null;
			if (args[i] == "--port" && int.TryParse(value, out port)) {
				i++;
			}
			else if (args[i] == "--data" && value != null && value.Contains('=')) {
				int equals = value.IndexOf('=');
				data[value.Substring(0, equals)] = value.Substring(equals + 1);
				i++;
			}
			else {
				Console.Error.WriteLine("usage: DataServer [--port N] [--data key=value]...  (port 0 picks a free one)");
				return 2;
			}
		}

		using (var server = new DataServer(port, data)) {
			server.Start();
			Console.WriteLine("DataServer listening on " + server.Url + " (port " + server.Port + ")");

			var stop = new ManualResetEventSlim();
			Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
			new Thread(() => { while (Console.In.ReadLine() != null) { } stop.Set(); }) { IsBackground = true }.Start();
			stop.Wait();
		}
		return 0;
	}
}
