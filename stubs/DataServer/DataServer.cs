// Stand-in for the game's web server (server.php, mail.php): the server itself, on 127.0.0.1, scores kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public sealed class DataServer : IDisposable
{
	private sealed class Score
	{
		public string Username;
		public int Value;
		public DateTime Date;
	}

	private readonly Dictionary<string, string> data;
	private readonly Dictionary<string, List<Score>> scores = new Dictionary<string, List<Score>>();
	private HttpListener listener;
	private Thread thread;

	/// <summary>Port 0 picks a free port on Start.</summary>
	public DataServer(int port, IDictionary<string, string> data)
	{
		Port = port;
		this.data = new Dictionary<string, string>(data ?? new Dictionary<string, string>());
	}

	public int Port { get; private set; }

	public string Url => "http://" + IPAddress.Loopback + ":" + Port + "/";

	public void Start()
	{
		if (Port == 0) {
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		listener = new HttpListener();
		listener.Prefixes.Add(Url);
		listener.Start();
		thread = new Thread(Serve) { IsBackground = true, Name = "DataServer" };
		thread.Start();
	}

	public void Dispose()
	{
		if (listener == null)
			return;
		listener.Close();
		thread.Join();
		listener = null;
	}

	private void Serve()
	{
		while (true) {
			HttpListenerContext context;
			try {
				context = listener.GetContext();
			}
			catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException) {
				return;
			}
			string reply;
			try {
				reply = Answer(context.Request);
			}
			catch (Exception e) {
				reply = "error: " + e.Message;
			}
			byte[] bytes = Encoding.UTF8.GetBytes(reply);
			context.Response.ContentType = "text/plain; charset=utf-8";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}

	private string Answer(HttpListenerRequest request)
	{
		Dictionary<string, string> form = ReadForm(request);
		string path = request.Url.AbsolutePath;
		if (path.EndsWith("/mail.php")) {
			Console.WriteLine("mail.php received:");
			foreach (var field in form)
				Console.WriteLine("  " + field.Key + ": " + field.Value.Replace("\n", "\n    "));
			return "ok";
		}
		if (!path.EndsWith("/server.php"))
			return "error: unknown path " + path;

		string action = request.QueryString["a"];
		switch (action) {
			case "createScore":
				var score = new Score { Username = form["username"], Value = int.Parse(form["score"]), Date = DateTime.Now };
				if (!scores.TryGetValue(form["levelId"], out List<Score> list))
					scores[form["levelId"]] = list = new List<Score>();
				list.Add(score);
				return "success";
			case "getSortedBestScores":
				if (!scores.TryGetValue(form["levelId"], out List<Score> stored))
					return string.Empty;
				// OrderByDescending is stable: equal scores keep the earlier one first.
				return string.Join("\n", stored.OrderByDescending(s => s.Value)
					.Select(s => s.Username + ";" + s.Value + ";" + s.Date.ToString("yyyy-MM-dd HH:mm:ss")));
			case "getData":
				return data.TryGetValue(form["dataKey"], out string value) ? value : string.Empty;
			default:
				return "error: unknown action " + action;
		}
	}

	/// <summary>Fields of an application/x-www-form-urlencoded body.</summary>
	private static Dictionary<string, string> ReadForm(HttpListenerRequest request)
	{
		var form = new Dictionary<string, string>();
		string body;
		using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
			body = reader.ReadToEnd();
		foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries)) {
			int equals = pair.IndexOf('=');
			string key = equals < 0 ? pair : pair.Substring(0, equals);
			string value = equals < 0 ? string.Empty : pair.Substring(equals + 1);
			form[WebUtility.UrlDecode(key)] = WebUtility.UrlDecode(value);
		}
		return form;
	}
}
