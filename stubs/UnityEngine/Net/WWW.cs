// Stand-in for UnityEngine.WWW and WWWForm: a download that a coroutine can wait on. file:// URLs
// are read from disk on the next frame; http:// and https:// go through a new HttpClient each
// (so the HTTP_PROXY setting, or HttpClient.DefaultProxy as last set, applies), a form is posted
// url-encoded. Asset bundles are art and not in the repository: LoadFromCacheOrDownload and
// assetBundle give a blank bundle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace UnityEngine
{
	public sealed class WWW : IDisposable, IYieldWait
	{
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		byte[] data = new byte[0];
		string failure;
		volatile bool done;
		AssetBundle bundle;

		/// <summary>Starts downloading url.</summary>
		public WWW(string url) : this(url, (WWWForm)null)
		{
		}

		/// <summary>Starts posting form to url.</summary>
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				PlayerLoop.NextFrame(() => ReadFile(Uri.UnescapeDataString(url.Substring("file://".Length))));
			}
			else if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
			{
				Task.Run(() => Download(form));
			}
			else
			{
				failure = "Unsupported URL: " + url;
				done = true;
			}
		}

		WWW(string url, AssetBundle bundle)
		{
			this.url = url;
			PlayerLoop.NextFrame(() =>
			{
				this.bundle = bundle;
				done = true;
			});
		}

		/// <summary>A bundle download: the bundle is blank, ready on the next frame.</summary>
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc)
		{
			return new WWW(url, new AssetBundle(Path.GetFileNameWithoutExtension(url)));
		}

		/// <summary>s escaped for a URL: spaces as '+', other reserved characters as %xx of UTF-8.</summary>
		public static string EscapeURL(string s)
		{
			return HttpUtility.UrlEncode(s, Encoding.UTF8);
		}

		#region Results

		public string url { get; private set; }

		public bool isDone
		{
			get { return done; }
		}

		bool IYieldWait.IsDone
		{
			get { return done; }
		}

		/// <summary>What went wrong, or null while loading and when all went well.</summary>
		public string error
		{
			get { return done ? failure : null; }
		}

		public byte[] bytes
		{
			get { return done ? data : new byte[0]; }
		}

		/// <summary>The bytes read as text (UTF-8 unless a byte order mark says otherwise).</summary>
		public string text
		{
			get
			{
				using (StreamReader reader = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true))
				{
					return reader.ReadToEnd();
				}
			}
		}

		/// <summary>The downloaded bundle: a blank one, since bundles are not in the repository.</summary>
		public AssetBundle assetBundle
		{
			get
			{
				if (ReferenceEquals(bundle, null) && done && failure == null)
				{
					bundle = new AssetBundle(Path.GetFileNameWithoutExtension(url));
				}
				return bundle;
			}
		}

		/// <summary>Stops a download still running.</summary>
		public void Dispose()
		{
			cancel.Cancel();
		}

		#endregion

		void ReadFile(string path)
		{
			try
			{
				data = File.ReadAllBytes(path);
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				failure = "Couldn't open file " + path;
			}
			done = true;
		}

		async Task Download(WWWForm form)
		{
			try
			{
				HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (form != null)
				{
					request.Content = new ByteArrayContent(form.data);
					request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
				}
				using (HttpClient client = new HttpClient())
				using (HttpResponseMessage response = await client.SendAsync(request, cancel.Token))
				{
					data = await response.Content.ReadAsByteArrayAsync(cancel.Token);
					if (!response.IsSuccessStatusCode)
					{
						failure = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				failure = e.Message;
			}
			done = true;
		}
	}

	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}

		/// <summary>The fields url-encoded, as they are posted.</summary>
		internal byte[] data
		{
			get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value)))); }
		}
	}
}
