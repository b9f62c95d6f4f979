// Stand-in for the Unity engine (UnityEngine): WWW, a download that a coroutine can wait for.
// http(s):// runs on a worker thread (System.Net.HttpWebRequest, POST when there is post data);
// file:// is read at once. No asset bundles exist here: assetBundle is null.
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Threading;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		public Object mainAsset { get { return null; } }

		public void Unload(bool unloadAllLoadedObjects) { }
	}

	public sealed class WWW : IDisposable
	{
		readonly object m_lock = new object();
		bool m_done;
		byte[] m_bytes;
		string m_error;

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, byte[] postData, Hashtable headers)
		{
			this.url = url;
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				Run(url, postData, headers);
				return;
			}
			Thread t = new Thread(() => Run(url, postData, headers));
			t.IsBackground = true;
			t.Start();
		}

		public string url { get; private set; }

		void Run(string url, byte[] postData, Hashtable headers)
		{
			byte[] bytes = null;
			string error = null;
			try
			{
				if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					bytes = File.ReadAllBytes(new Uri(url).LocalPath);
				}
				else
				{
					HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
					if (headers != null)
						foreach (DictionaryEntry h in headers)
						{
							string k = h.Key.ToString(), v = h.Value == null ? "" : h.Value.ToString();
							if (string.Equals(k, "User-Agent", StringComparison.OrdinalIgnoreCase)) req.UserAgent = v;
							else if (string.Equals(k, "Content-Type", StringComparison.OrdinalIgnoreCase)) req.ContentType = v;
							else req.Headers[k] = v;
						}
					if (postData != null)
					{
						req.Method = "POST";
						if (req.ContentType == null) req.ContentType = "application/x-www-form-urlencoded";
						req.ContentLength = postData.Length;
						using (Stream s = req.GetRequestStream()) s.Write(postData, 0, postData.Length);
					}
					using (WebResponse resp = req.GetResponse())
					using (Stream s = resp.GetResponseStream())
					using (MemoryStream ms = new MemoryStream())
					{
						s.CopyTo(ms);
						bytes = ms.ToArray();
					}
				}
			}
			catch (WebException ex)
			{
				HttpWebResponse r = ex.Response as HttpWebResponse;
				error = r != null ? ((int)r.StatusCode + " " + r.StatusDescription) : ex.Message;
			}
			catch (Exception ex)
			{
				error = ex.Message;
			}
			lock (m_lock)
			{
				m_bytes = bytes ?? new byte[0];
				m_error = error;
				m_done = true;
			}
		}

		public bool isDone { get { lock (m_lock) return m_done; } }
		/// <summary>
		/// Progress here jumps from 0 straight to 1, unlike Unity, which reports fractional
		/// progress while downloading.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public string error { get { lock (m_lock) return m_error; } }

		public byte[] bytes { get { lock (m_lock) return m_done ? m_bytes : new byte[0]; } }

		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

		public AssetBundle assetBundle { get { return null; } }

		/// <summary>
		/// Dispose does nothing here, and a started request keeps running on its thread; Unity's
		/// Dispose aborts the download.
		/// </summary>
		public void Dispose() { }
	}
}
