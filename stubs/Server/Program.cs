// Stands in for the game's server, which is not part of this project: a plain HttpListener on
// http://127.0.0.1:PORT/ that answers the client's requests in the shapes that the client's own
// parsers read (IxtaVel/Req*.cs, CommunicateManager*.cs). It keeps each user's
// data in memory only. Start: mono stubs/Server/bin/Debug/net48/Server.exe PORT
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace IxtaVelServer
{
	/// <summary>One received request: its path and its form fields (raw bytes by name).</summary>
	public class Request
	{
		public string Path;
		public Dictionary<string, byte[]> Fields = new Dictionary<string, byte[]>();

		public byte[] Bytes(string name)
		{
			byte[] v;
			return Fields.TryGetValue(name, out v) ? v : null;
		}

		public string Str(string name)
		{
			var v = Bytes(name);
			return v == null ? null : Encoding.UTF8.GetString(v);
		}

		public uint UInt(string name)
		{
			uint v;
			return uint.TryParse(Str(name), out v) ? v : 0u;
		}
	}

	public class Program
	{
		// The crypt key table: the client's default key and its id (NetCore/HttpRequest.cs).
		static readonly Dictionary<int, string> CryptKeys = new Dictionary<int, string> {
			{ 1, "CRYPT_KEY_PLACEHOLDER_0000000000" },
		};

		HttpListener m_listener;
		Thread m_thread;
		public readonly State State = new State();
		public int Port { get; private set; }
		public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }
		/// <summary>The URL to give the client as IXTAVEL_ENTRY_URL.</summary>
		public string EntryUrl { get { return BaseUrl + "entry.php"; } }

		public static void Main(string[] args)
		{
			int port;
			if (args.Length < 1 || !int.TryParse(args[0], out port))
			{
				Console.Error.WriteLine("usage: Server.exe PORT");
				Environment.Exit(2);
				return;
			}
			var server = new Program();
			server.Start(port);
			Console.WriteLine("listening on " + server.BaseUrl + " (entry: " + server.EntryUrl + ")");
			Thread.Sleep(Timeout.Infinite);
		}

		/// <summary>Starts listening on 127.0.0.1:port in the background.</summary>
		public void Start(int port)
		{
			Port = port;
			m_listener = new HttpListener();
			m_listener.Prefixes.Add(BaseUrl);
			m_listener.Start();
			m_thread = new Thread(Loop) { IsBackground = true };
			m_thread.Start();
		}

		public void Stop()
		{
			m_listener.Close();
		}

		void Loop()
		{
			while (m_listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = m_listener.GetContext(); }
				catch (Exception) { return; }
				ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
			}
		}

		void Serve(HttpListenerContext ctx)
		{
			byte[] reply;
			int status = 200;
			try
			{
				var req = Parse(ctx.Request);
				lock (State)
				{
					reply = Router.Answer(this, req);
				}
				if (reply == null) status = 404;
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("server: " + e);
				reply = null;
				status = 500;
			}
			try
			{
				ctx.Response.StatusCode = status;
				ctx.Response.ContentType = "application/octet-stream";
				if (reply != null)
				{
					ctx.Response.ContentLength64 = reply.Length;
					ctx.Response.OutputStream.Write(reply, 0, reply.Length);
				}
				ctx.Response.OutputStream.Close();
			}
			catch (Exception) { }
		}

		/// <summary>Reads the form (urlencoded or multipart); a `Crypt: id` request carries the real
		/// form Camellia-encrypted (and zlib-compressed under `GZComp`) in its CRYPTDATA field, behind
		/// a pseudo HTTP header, as NetCore/HttpRequest.cs CreateCryptQuery builds it.</summary>
		static Request Parse(HttpListenerRequest hr)
		{
			byte[] body;
			using (var ms = new MemoryStream())
			{
				hr.InputStream.CopyTo(ms);
				body = ms.ToArray();
			}
			var req = new Request { Path = hr.Url.AbsolutePath };
			ParseForm(hr.ContentType, body, req.Fields);
			string cryptId = hr.Headers["Crypt"];
			if (!string.IsNullOrEmpty(cryptId) && req.Fields.ContainsKey("CRYPTDATA"))
			{
				byte[] data = Decrypt(req.Fields["CRYPTDATA"], CryptKeys[int.Parse(cryptId)]);
				if (!string.IsNullOrEmpty(hr.Headers["GZComp"])) data = Inflate(data);
				// The pseudo header ends with an empty line and one more CRLF.
				string text = Encoding.ASCII.GetString(data);
				int end = text.IndexOf("\r\n\r\n\r\n", StringComparison.Ordinal);
				string contentType = null;
				int length = 0;
				foreach (var line in text.Substring(0, end).Split(new[] { "\r\n" }, StringSplitOptions.None))
				{
					if (line.StartsWith("Content-Type: ", StringComparison.Ordinal)) contentType = line.Substring(14);
					if (line.StartsWith("Content-Length: ", StringComparison.Ordinal)) length = int.Parse(line.Substring(16));
				}
				var inner = new byte[length];
				Array.Copy(data, end + 6, inner, 0, length);
				req.Fields.Clear();
				ParseForm(contentType, inner, req.Fields);
			}
			return req;
		}

		static void ParseForm(string contentType, byte[] body, Dictionary<string, byte[]> fields)
		{
			if (contentType != null && contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
			{
				string boundary = contentType.Substring(contentType.IndexOf("boundary=", StringComparison.Ordinal) + 9).Trim('"');
				byte[] delim = Encoding.ASCII.GetBytes("--" + boundary);
				int pos = IndexOf(body, delim, 0);
				while (pos >= 0)
				{
					int start = pos + delim.Length;
					if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-') break;
					int headEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
					if (headEnd < 0) break;
					string head = Encoding.UTF8.GetString(body, start, headEnd - start);
					int next = IndexOf(body, delim, headEnd + 4);
					if (next < 0) break;
					int dataEnd = next - 2;	// the CRLF before the next delimiter
					int ni = head.IndexOf("name=\"", StringComparison.Ordinal);
					if (ni >= 0)
					{
						string name = head.Substring(ni + 6, head.IndexOf('"', ni + 6) - (ni + 6));
						var value = new byte[Math.Max(0, dataEnd - (headEnd + 4))];
						Array.Copy(body, headEnd + 4, value, 0, value.Length);
						fields[name] = value;
					}
					pos = next;
				}
			}
			else
			{
				foreach (var pair in Encoding.ASCII.GetString(body).Split('&'))
				{
					if (pair.Length == 0) continue;
					int eq = pair.IndexOf('=');
					string name = eq < 0 ? pair : pair.Substring(0, eq);
					string value = eq < 0 ? "" : pair.Substring(eq + 1);
					fields[WebUtility.UrlDecode(name)] = WebUtility.UrlDecodeToBytes(Encoding.ASCII.GetBytes(value), 0, value.Length);
				}
			}
		}

		static int IndexOf(byte[] hay, byte[] needle, int from)
		{
			for (int i = from; i <= hay.Length - needle.Length; i++)
			{
				int j = 0;
				while (j < needle.Length && hay[i + j] == needle[j]) j++;
				if (j == needle.Length) return i;
			}
			return -1;
		}

		/// <summary>Camellia ECB, block by block, over the whole blocks (as the client does).</summary>
		static byte[] Decrypt(byte[] data, string key)
		{
			var cam = new CamelliaEngine();
			cam.Init(false, new KeyParameter(Encoding.ASCII.GetBytes(key)));
			var buf = (byte[])data.Clone();
			for (int i = 0; i + 16 <= buf.Length; i += 16) cam.ProcessBlock(buf, i, buf, i);
			return buf;
		}

		/// <summary>zlib: a 2-byte header, deflate data, adler32 (ignored here).</summary>
		static byte[] Inflate(byte[] data)
		{
			using (var src = new MemoryStream(data, 2, data.Length - 2))
			using (var z = new DeflateStream(src, CompressionMode.Decompress))
			using (var dst = new MemoryStream())
			{
				z.CopyTo(dst);
				return dst.ToArray();
			}
		}
	}
}
