// Stand-in for the Unity engine: WWW and WWWForm (real HTTP; host names mapped to this machine through GAME_HOSTS)
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
	}

	public sealed class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

		readonly Task request;
		string responseText = "";
		string failure;
		bool timedOut;

		// A form POST (application/x-www-form-urlencoded). An unmapped host fails at once, as offline.
		public WWW(string url, WWWForm form)
		{
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) {
				failure = "Malformed URL: " + url;
				return;
			}
			if (!Engine.Hosts.TryGetValue(uri.Host, out string target)) {
				failure = "Could not resolve host: " + uri.Host;
				return;
			}
			Uri mapped = new Uri(uri.Scheme + "://" + target + uri.PathAndQuery);
			request = Send(mapped, form);
		}

		async Task Send(Uri uri, WWWForm form)
		{
			try {
				HttpResponseMessage response = await client.PostAsync(uri, new FormUrlEncodedContent(form.fields)).ConfigureAwait(false);
				responseText = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
				if (!response.IsSuccessStatusCode) {
					failure = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			} catch (Exception e) {
				failure = e is TaskCanceledException ? "Request timed out" : e.GetBaseException().Message;
			}
		}

		public bool isDone { get { return request == null || request.IsCompleted || timedOut; } }
		public string text { get { return isDone ? responseText : ""; } }
		public string error { get { return isDone ? failure : null; } }

		// A coroutine yielding this waits here (at most 10 s) so runs stay deterministic.
		internal void WaitUntilDone()
		{
			if (request != null && !request.Wait(TimeSpan.FromSeconds(10))) {
				failure = "Request timed out";
				timedOut = true;
			}
		}
	}
}
