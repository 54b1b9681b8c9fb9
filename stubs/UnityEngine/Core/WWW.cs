// Stand-in for the Unity engine: WWW, doing real HTTP with HttpClient; a coroutine waits on it until it is done.
// LoadFromCacheOrDownload reads an asset bundle from Caching's folder where that version is kept, else downloads and keeps it.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		private static readonly HttpClient Client = new HttpClient();
		private readonly Task _task;
		private readonly string _cachedFile;
		private readonly int _frame = Time.frameCount;
		private byte[] _bytes = new byte[0];
		private AssetBundle _assetBundle;

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, byte[] postData) : this(url, postData, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null)
				request.Content = new ByteArrayContent(postData);
			if (headers != null)
				foreach (var header in headers)
					if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
						request.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
			_task = Send(request);
		}

		private WWW(string url, int version)
		{
			this.url = url;
			_cachedFile = Caching.PathOf(url, version);
			_task = Send(new HttpRequestMessage(HttpMethod.Get, System.IO.File.Exists(_cachedFile) ? new Uri(_cachedFile) : new Uri(url)));
		}

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url, version);
		}

		private async Task Send(HttpRequestMessage request)
		{
			try
			{
				if (request.RequestUri.IsFile)
				{
					_bytes = await System.IO.File.ReadAllBytesAsync(request.RequestUri.LocalPath).ConfigureAwait(false);
					return;
				}
				HttpResponseMessage response = await Client.SendAsync(request).ConfigureAwait(false);
				_bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				foreach (var header in response.Headers)
					responseHeaders[header.Key.ToUpperInvariant()] = string.Join(",", header.Value);
				if (!response.IsSuccessStatusCode)
					error = (int)response.StatusCode + " " + response.ReasonPhrase;
				else if (_cachedFile != null)
				{
					System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(_cachedFile));
					await System.IO.File.WriteAllBytesAsync(_cachedFile, _bytes).ConfigureAwait(false);
				}
			}
			catch (Exception e)
			{
				error = e.InnerException?.Message ?? e.Message;
			}
		}

		public string url { get; }

		/// <summary>As in Unity, a request is done at the earliest on the frame after it was made.</summary>
		public bool isDone => _task.IsCompleted && Time.frameCount > _frame;

		/// <summary>The stand-in reads a response whole, so a request is not done until all of it has come.</summary>
		public float progress => isDone ? 1f : 0f;

		public string error { get; private set; }

		public byte[] bytes => isDone ? _bytes : new byte[0];

		public string text => isDone ? Encoding.UTF8.GetString(_bytes) : "";

		public AssetBundle assetBundle => isDone && error == null ? _assetBundle = _assetBundle ?? AssetBundle.LoadFromMemory(_bytes) : null;

		public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();

		public override bool keepWaiting => !isDone;

		public void Dispose()
		{
		}

		public static string EscapeURL(string s)
		{
			return Uri.EscapeDataString(s).Replace("%20", "+");
		}
	}
}
