// Stand-in for the Unity engine (plain; written from the game's calls, not from Unity).
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class DownloadHandlerBuffer
	{
		internal byte[] bytes;
		public string text { get { return bytes == null ? null : System.Text.Encoding.UTF8.GetString(bytes); } }
	}

	public class UploadHandlerRaw
	{
		internal readonly byte[] bytes;
		public UploadHandlerRaw(byte[] data) { bytes = data; }
	}

	/// <summary>HTTP request on HttpClient; SendWebRequest runs in the background and the operation reports isDone.</summary>
	public class UnityWebRequest : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		readonly System.Collections.Generic.List<(string, string)> headers = new System.Collections.Generic.List<(string, string)>();
		readonly string url, method;

		public DownloadHandlerBuffer downloadHandler { get; set; }
		public UploadHandlerRaw uploadHandler { get; set; }
		public string error { get; private set; }
		public bool isNetworkError { get; private set; }
		public bool isHttpError { get; private set; }

		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() }; }

		public void SetRequestHeader(string name, string value) { headers.Add((name, value)); }

		public AsyncOperation SendWebRequest()
		{
			var operation = new AsyncOperation();
			// Unlike Unity, which completes requests during its main loop, the send runs on a
			// thread-pool task here. So error, the two error flags and downloadHandler.bytes
			// change off the main thread; read them only once isDone is true, which Send sets
			// last.
			Task.Run(() => Send(operation));
			return operation;
		}

		async Task Send(AsyncOperation operation)
		{
			try
			{
				using var req = new HttpRequestMessage(new HttpMethod(method), url);
				if (uploadHandler?.bytes != null) req.Content = new ByteArrayContent(uploadHandler.bytes);
				foreach (var (n, v) in headers)
					if (!req.Headers.TryAddWithoutValidation(n, v) && req.Content != null)
					{
						req.Content.Headers.Remove(n);
						req.Content.Headers.TryAddWithoutValidation(n, v);
					}
				using var resp = await client.SendAsync(req, cancel.Token);
				var body = await resp.Content.ReadAsByteArrayAsync(cancel.Token);
				if (downloadHandler != null) downloadHandler.bytes = body;
				if ((int)resp.StatusCode >= 400)
				{
					isHttpError = true;
					error = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				isNetworkError = true;
				error = e is OperationCanceledException ? "Request timeout" : e.Message;
			}
			finally { operation.done = true; }
		}

		public void Dispose() { cancel.Cancel(); }
	}
}
