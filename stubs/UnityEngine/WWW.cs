// Stand-in for the Unity engine's WWW: real HTTP on this machine's loopback only; any other host fails at once, as with no network.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {
	public class WWW : CustomYieldInstruction, IDisposable {
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		readonly Task request;
		byte[] data = new byte[0];
		string failure;

		public string url { get; }

		public WWW(string url) : this(url, null) { }
		public WWW(string url, byte[] postData) {
			this.url = url;
			if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri)) { failure = "Malformed URL"; return; }
			// WWW_BASE_URL (a loopback base) replaces scheme, host and port of every request.
			string baseUrl = Environment.GetEnvironmentVariable("WWW_BASE_URL");
			if (!string.IsNullOrEmpty(baseUrl) && Uri.TryCreate(baseUrl, UriKind.Absolute, out Uri b))
				uri = new UriBuilder(uri) { Scheme = b.Scheme, Host = b.Host, Port = b.Port }.Uri;
			if (!uri.IsLoopback) { failure = "Cannot resolve destination host"; return; }
			request = Send(uri, postData);
		}

		async Task Send(Uri uri, byte[] postData) {
			try {
				HttpResponseMessage response;
				if (postData == null) {
					response = await http.GetAsync(uri).ConfigureAwait(false);
				} else {
					var content = new ByteArrayContent(postData);
					content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
					response = await http.PostAsync(uri, content).ConfigureAwait(false);
				}
				using (response) {
					data = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			} catch (Exception e) {
				failure = e.Message;
			}
		}

		public bool isDone => request == null || request.IsCompleted;
		public string error => isDone ? failure : null;
		public string text => isDone ? Encoding.UTF8.GetString(data) : "";
		public byte[] bytes => isDone ? data : new byte[0];

		// A loopback request is let finish within the frame that waits for it, so runs do not depend on timing.
		public override bool keepWaiting {
			get {
				if (request != null && !request.IsCompleted) request.Wait(TimeSpan.FromSeconds(15));
				return !isDone;
			}
		}

		public void Dispose() { }
	}
}
