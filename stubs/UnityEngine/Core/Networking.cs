// Stand-in for the Unity engine (plain; written from the game's calls, not from Unity).
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class DownloadHandler : IDisposable
	{
		internal byte[] bytes;
		public byte[] data { get { return bytes; } }
		public string text { get { return bytes == null ? null : System.Text.Encoding.UTF8.GetString(bytes); } }
		public void Dispose() { }
	}
	public class DownloadHandlerBuffer : DownloadHandler { }

	public class UploadHandler : IDisposable
	{
		internal byte[] bytes;
		public byte[] data { get { return bytes; } }
		public void Dispose() { }
	}
	public class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data) { bytes = data; }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
	}

	/// <summary>HTTP request on HttpClient; SendWebRequest runs in the background and the operation reports isDone.</summary>
	public class UnityWebRequest : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		readonly System.Collections.Generic.List<(string, string)> headers = new System.Collections.Generic.List<(string, string)>();
		UnityWebRequestAsyncOperation operation;

		public string url { get; set; }
		public string method { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public UploadHandler uploadHandler { get; set; }
		public int timeout { get; set; }
		public long responseCode { get; private set; }
		public string error { get; private set; }
		public bool isNetworkError { get; private set; }
		public bool isHttpError { get; private set; }
		public bool isDone { get { return operation != null && operation.isDone; } }

		public UnityWebRequest() { method = "GET"; }
		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() }; }

		public void SetRequestHeader(string name, string value) { headers.Add((name, value)); }

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			operation = new UnityWebRequestAsyncOperation { webRequest = this };
			Task.Run(Send);
			return operation;
		}

		async Task Send()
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
				using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancel.Token);
				if (timeout > 0) cts.CancelAfter(TimeSpan.FromSeconds(timeout));
				using var resp = await client.SendAsync(req, cts.Token);
				var body = await resp.Content.ReadAsByteArrayAsync(cts.Token);
				responseCode = (long)resp.StatusCode;
				if (downloadHandler != null) downloadHandler.bytes = body;
				if (responseCode >= 400)
				{
					isHttpError = true;
					error = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase;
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
