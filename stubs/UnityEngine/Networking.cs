// Stand-in for Unity's web requests (UnityWebRequest, WWWForm, WWW): real HTTP requests (System.Net.Http) run on
// the thread pool; the coroutine runner polls them each frame (AsyncOperation.isDone, keepWaiting).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
	}

	// A GET of the url; yield it in a coroutine to wait for the download.
	public class WWW : CustomYieldInstruction
	{
		volatile bool done;
		byte[] bytes = new byte[0];
		public string error { get; private set; }

		public WWW(string url)
		{
			Http.Run(() => new HttpRequestMessage(HttpMethod.Get, url), (code, body, reason) =>
			{
				bytes = body;
				if (code == 0 || code >= 400) error = code == 0 ? reason : code + " " + reason;
				done = true;
			});
		}

		public override bool keepWaiting => !done;

		public Texture2D texture
		{
			get { var tex = new Texture2D(2, 2); tex.LoadImage(bytes); return tex; }
		}

		public void LoadImageIntoTexture(Texture2D texture) => texture.LoadImage(bytes);
	}

	static class Http
	{
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false });

		// Calls done with the status code (0 when there was no answer), the body and the reason or failure text.
		internal static void Run(Func<HttpRequestMessage> request, Action<int, byte[], string> done) =>
			Task.Run(async () =>
			{
				int code = 0; byte[] body = new byte[0]; string reason;
				try
				{
					using var res = await client.SendAsync(request());
					body = await res.Content.ReadAsByteArrayAsync();
					code = (int)res.StatusCode;
					reason = res.ReasonPhrase;
				}
				catch (Exception e) { code = 0; reason = e.Message; }
				done(code, body, reason);
			});
	}
}

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		internal byte[] data;
		public string text => data == null ? null : System.Text.Encoding.UTF8.GetString(data);
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation { }

	// A form POST (application/x-www-form-urlencoded) of Post's fields.
	public class UnityWebRequest
	{
		readonly string url;
		readonly IEnumerable<KeyValuePair<string, string>> form;
		UnityWebRequestAsyncOperation op;

		public DownloadHandler downloadHandler { get; } = new DownloadHandler();
		public string error { get; private set; }
		public bool isNetworkError { get; private set; }
		public bool isHttpError { get; private set; }

		UnityWebRequest(string url, IEnumerable<KeyValuePair<string, string>> form) { this.url = url; this.form = form; }

		public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, formData.fields);

		public UnityWebRequestAsyncOperation Send()
		{
			if (op != null) throw new InvalidOperationException("UnityWebRequest has already been sent");
			op = new UnityWebRequestAsyncOperation();
			Http.Run(() => new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(form) }, (code, body, reason) =>
			{
				downloadHandler.data = body;
				isNetworkError = code == 0;
				isHttpError = code >= 400;
				error = isNetworkError ? reason : isHttpError ? "HTTP/1.1 " + code + " " + reason : null;
				op.progress = 1f;
				Interlocked.MemoryBarrier();
				op.isDone = true;
			});
			return op;
		}
	}
}
