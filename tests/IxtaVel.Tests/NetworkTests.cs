using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using IxtaVel;
using MsgPack;
using NetCore;
using Xunit;

namespace IxtaVel.Tests
{
	/// <summary>
	/// The request layer as the game joins it (RequestData, HttpRequestManager, ReqEntry,
	/// CommunicateManager, HttpRequest with Camellia and zlib) against a listener on 127.0.0.1 that
	/// decodes with the game's own Camellia, Zlib and BoxingPacker; then the rules under it.
	/// </summary>
	[Collection("network")]
	public class NetworkTests : IDisposable
	{
		const string KEY = "CRYPT_KEY_PLACEHOLDER_0000000000";	// HttpRequest's default key

		readonly HttpListener m_listener = new HttpListener();
		readonly string m_base;
		readonly List<Received> m_received = new List<Received>();
		// The plain reply body for each path; the listener sends it encrypted and compressed.
		readonly Dictionary<string, Func<Received, byte[]>> m_replies = new Dictionary<string, Func<Received, byte[]>>();

		class Received
		{
			public string path;
			public string crypt;
			public string gzcomp;
			public Dictionary<string, byte[]> fields;	// the fields of the decrypted query
		}

		public NetworkTests()
		{
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			m_base = "http://127.0.0.1:" + port + "/";
			m_listener.Prefixes.Add(m_base);
			m_listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();

			HttpRequestManager.ClearError();
			CommunicateManager.Initialize();
		}

		public void Dispose()
		{
			m_listener.Close();
		}

		// ---- the listener ------------------------------------------------------------------

		void Serve()
		{
			while (true) {
				HttpListenerContext ctx;
				try { ctx = m_listener.GetContext(); } catch { return; }
				var rec = new Received { path = ctx.Request.Url.AbsolutePath, crypt = ctx.Request.Headers["Crypt"], gzcomp = ctx.Request.Headers["GZComp"] };
				byte[] body = ReadAll(ctx.Request.InputStream);
				rec.fields = DecodeQuery(body, ctx.Request.ContentType, rec.crypt != null, rec.gzcomp != null);
				lock (m_received) m_received.Add(rec);

				byte[] plain = m_replies[rec.path](rec);
				byte[] packed = Encrypt(Pad16(Zlib.Compress(plain)));
				ctx.Response.Headers.Add("Crypt", "1");
				ctx.Response.Headers.Add("GZComp", "On");
				ctx.Response.ContentLength64 = packed.Length;
				ctx.Response.OutputStream.Write(packed, 0, packed.Length);
				ctx.Response.Close();
			}
		}

		// CRYPTDATA → Camellia → (zlib) → pseudo HTTP header + the query → its fields.
		static Dictionary<string, byte[]> DecodeQuery(byte[] body, string contentType, bool crypt, bool gz)
		{
			var outer = Multipart(body, Boundary(contentType));
			Assert.True(crypt);
			byte[] data = outer["CRYPTDATA"];
			Assert.Equal(0, data.Length % 16);
			var cam = new Camellia();
			cam.Init(false, KEY);
			for (int i = 0; i < data.Length; i += 16) cam.ProcessBlock(data, i, data, i);
			if (gz) data = Zlib.Decompress(data);

			string text = Encoding.ASCII.GetString(data);
			int end = text.IndexOf("\r\n\r\n\r\n", StringComparison.Ordinal);
			string[] head = text.Substring(0, end).Split(new[] { "\r\n" }, StringSplitOptions.None);
			Assert.StartsWith("POST /", head[0]);
			int length = int.Parse(head.First(h => h.StartsWith("Content-Length: ")).Substring(16));
			string type = head.First(h => h.StartsWith("Content-Type: ")).Substring(14);
			byte[] query = new byte[length];
			Array.Copy(data, end + 6, query, 0, length);
			if (type.StartsWith("multipart/", StringComparison.Ordinal)) return Multipart(query, Boundary(type));
			return Encoding.ASCII.GetString(query).Split('&').Select(f => f.Split('='))
				.ToDictionary(f => f[0], f => Encoding.UTF8.GetBytes(Uri.UnescapeDataString(f[1])));
		}

		static string Boundary(string contentType)
		{
			return contentType.Substring(contentType.IndexOf("boundary=", StringComparison.Ordinal) + 9);
		}

		static Dictionary<string, byte[]> Multipart(byte[] body, string boundary)
		{
			var ret = new Dictionary<string, byte[]>();
			byte[] sep = Encoding.ASCII.GetBytes("--" + boundary);
			int pos = IndexOf(body, sep, 0);
			while (pos >= 0) {
				int start = pos + sep.Length;
				if (body[start] == '-') break;
				int headEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
				string head = Encoding.UTF8.GetString(body, start, headEnd - start);
				string name = head.Substring(head.IndexOf("name=\"", StringComparison.Ordinal) + 6);
				name = name.Substring(0, name.IndexOf('"'));
				int next = IndexOf(body, sep, headEnd);
				byte[] value = new byte[next - 2 - (headEnd + 4)];
				Array.Copy(body, headEnd + 4, value, 0, value.Length);
				ret[name] = value;
				pos = next;
			}
			return ret;
		}

		static int IndexOf(byte[] data, byte[] what, int from)
		{
			for (int i = from; i <= data.Length - what.Length; i++) {
				int j = 0;
				while (j < what.Length && data[i + j] == what[j]) j++;
				if (j == what.Length) return i;
			}
			return -1;
		}

		static byte[] ReadAll(Stream s)
		{
			var ms = new MemoryStream();
			s.CopyTo(ms);
			return ms.ToArray();
		}

		static byte[] Pad16(byte[] data)
		{
			byte[] ret = new byte[(data.Length + 15) & ~15];
			Array.Copy(data, ret, data.Length);
			return ret;
		}

		static byte[] Encrypt(byte[] data)
		{
			var cam = new Camellia();
			cam.Init(true, KEY);
			for (int i = 0; i < data.Length; i += 16) cam.ProcessBlock(data, i, data, i);
			return data;
		}

		static byte[] BE(int v)
		{
			return BitConverter.GetBytes(IPAddress.HostToNetworkOrder(v));
		}

		// The COMMUNICATE reply: error code, length, MessagePack map keyed by code.
		static byte[] CommunicateReply(Dictionary<object, object> tbl)
		{
			byte[] packed = new BoxingPacker().Pack(tbl);
			return BE(0).Concat(BE(packed.Length)).Concat(packed).ToArray();
		}

		// Polls the queue as the game's coroutines do.
		static void Send(RequestData request)
		{
			Assert.True(HttpRequestManager.AddRequest(request));
			var clock = Stopwatch.StartNew();
			while (!HttpRequestManager.IsStarted(request.ID) || HttpRequestManager.IsBusy()) {
				Assert.True(clock.Elapsed.TotalSeconds < 30, "request timed out");
				Thread.Sleep(10);
			}
		}

		// ---- jobs ---------------------------------------------------------------------------

		[Fact]
		public void EntryFillsTheUrlTableThenABatchedCommunicateRoundTrips()
		{
			string communicateUrl = m_base + "communicate";
			m_replies["/entry.php"] = r => {
				byte[] url = new byte[128];
				Encoding.UTF8.GetBytes(communicateUrl).CopyTo(url, 0);
				return BE(0).Concat(BE(1)).Concat(BE((int)ReqUrlTable.URL_ID.COMMUNICATE)).Concat(url)
					.Concat(BE(3)).Concat(BE(1)).Concat(BE(0)).Concat(BE(2)).ToArray();
			};
			m_replies["/communicate"] = r => {
				var sent = (Dictionary<object, object>)new BoxingPacker().Unpack(r.fields["data"]);
				var reserve = (Dictionary<object, object>)sent[(uint)Communicate.USE_FINITE_ITEM_RESERVE];
				var item = reserve.First(kv => Encoding.UTF8.GetString((byte[])kv.Key) == "item_id").Value;
				return CommunicateReply(new Dictionary<object, object> {
					{ (uint)Communicate.ACT_RECIPE_POWER_UP, new Dictionary<object, object> {
						{ "result", 1 }, { "recipe_id", 12 }, { "pre_level", 2 }, { "now_level", 3 }, { "now_exp", 40 }, { "next_exp", 90 },
						{ "add_num", 1 }, { "add_info", new object[] { new Dictionary<object, object> { { "recipe_id", 5 }, { "nums", 2 } } } } } },
					{ (uint)Communicate.USE_FINITE_ITEM_RESERVE, new Dictionary<object, object> { { "result_article", "item " + item } } },
				});
			};
			Environment.SetEnvironmentVariable("IXTAVEL_ENTRY_URL", m_base + "entry.php");

			uint entryError = 1;
			EntryData entry = null;
			var req = new RequestData(RequestData.TYPE.ENTRY);
			req.SetCallback(new ReqEntry.CompCbFunc((e, res) => { entryError = e; entry = res; }));
			Send(req);
			Assert.Equal(0u, entryError);
			Assert.Equal(3u, entry.agreement_version);
			Assert.Equal(2u, entry.openurl_version);
			Assert.Equal(communicateUrl, ReqUrlTable.Ref(ReqUrlTable.URL_ID.COMMUNICATE));

			ResActRecipePowerUp powerUp = null;
			UseFiniteItemReserve reserved = null;
			uint powerUpError = 1, reserveError = 1;
			int index = CommunicateManager.StartCreateRequest();
			Assert.True(CommunicateManager.AddRequest(index, Communicate.ACT_RECIPE_POWER_UP, new Dictionary<string, object> { { "recipe_id", 12 } }));
			// A long memo makes the query pass 1 KB, so it goes out zlib-compressed.
			Assert.True(CommunicateManager.AddRequest(index, Communicate.USE_FINITE_ITEM_RESERVE, new Dictionary<string, object> { { "item_id", 7 }, { "memo", new string('m', 2000) } }));
			CommunicateManager.SetCallback(index, new CommunicateManager.ActRecipePowerUpCallback((e, res) => { powerUpError = e; powerUp = res; }));
			CommunicateManager.SetCallback(index, new CommunicateManager.UseFiniteItemReserveCallback((e, res) => { reserveError = e; reserved = res; }));
			Send(CommunicateManager.FinishCreateRequest(index));

			Assert.False(HttpRequestManager.IsError());
			Assert.Equal(0u, powerUpError);
			Assert.Equal((RECIPE_POWER_UP_RESULT)1, powerUp.result);
			Assert.Equal(12, powerUp.recipe_id);
			Assert.Equal(3, powerUp.now_level);
			Assert.Equal(90, powerUp.next_exp);
			Assert.Equal(5, powerUp.add_info.Single().recipe_id);
			Assert.Equal(2, powerUp.add_info.Single().nums);
			Assert.Equal(0u, reserveError);
			Assert.Equal("item 7", reserved.result_article);

			Received[] got;
			lock (m_received) got = m_received.ToArray();
			Assert.Equal(new[] { "/entry.php", "/communicate" }, got.Select(r => r.path).ToArray());
			Assert.All(got, r => Assert.Equal("1", r.crypt));
			Assert.Null(got[0].gzcomp);						// a short query is only encrypted
			Assert.Equal("On", got[1].gzcomp);				// past 1 KB it is compressed first
			Assert.Equal("True", Encoding.UTF8.GetString(got[1].fields["use_php"]));
			Assert.Equal(20, got[1].fields["loginkey"].Length);
		}

		[Fact]
		public void ARequestWithoutAUrlReportsAnErrorToItsCallbackAndTheQueueGoesOn()
		{
			ReqUrlTable.Update(ReqUrlTable.URL_ID.COMMUNICATE, string.Empty);
			uint error = 0;
			int index = CommunicateManager.StartCreateRequest();
			CommunicateManager.AddRequest(index, Communicate.USE_FINITE_ITEM_RESERVE);
			CommunicateManager.SetCallback(index, new CommunicateManager.UseFiniteItemReserveCallback((e, res) => error = e));
			Send(CommunicateManager.FinishCreateRequest(index));

			Assert.Equal((uint)HTTP_ERROR.ERROR_REQUEST_FAILED, error);
			Assert.True(HttpRequestManager.IsError());
			Assert.Equal((uint)HTTP_ERROR.ERROR_REQUEST_FAILED, HttpRequestManager.GetErrorCode());
			Assert.False(HttpRequestManager.IsBusy());
			HttpRequestManager.ClearError();
			Assert.False(HttpRequestManager.IsError());
			Assert.False(HttpRequestManager.AddRequest(null));
		}

		// ---- rules --------------------------------------------------------------------------

		[Fact]
		public void CamelliaMatchesTheSpecTestVectorAndCfbInvertsItsDefinition()
		{
			// RFC 3713, appendix A: 128-bit key.
			byte[] key = Hex("0123456789abcdeffedcba9876543210");
			byte[] block = Hex("0123456789abcdeffedcba9876543210");
			var cam = new Camellia();
			cam.Init(true, key);
			Assert.Equal(16, cam.GetBlockSize());
			cam.ProcessBlock(block, 0, block, 0);
			Assert.Equal(Hex("67673138549669730857065648eabe43"), block);
			cam.Init(false, key);
			cam.ProcessBlock(block, 0, block, 0);
			Assert.Equal(Hex("0123456789abcdeffedcba9876543210"), block);

			// CFB: C[i] = P[i] ^ E(C[i-1]), C[-1] = IV; the last block may be short.
			string iv = "0000000000000000";
			byte[] plain = Encoding.ASCII.GetBytes("thirty-five bytes of plain text!!..");
			byte[] cipher = new byte[plain.Length];
			byte[] feedback = Encoding.ASCII.GetBytes(iv), stream = new byte[16];
			cam.Init(true, key);
			for (int pos = 0; pos < plain.Length; pos += 16) {
				cam.ProcessBlock(feedback, 0, stream, 0);
				for (int i = 0; i < 16 && pos + i < plain.Length; i++) feedback[i] = cipher[pos + i] = (byte)(plain[pos + i] ^ stream[i]);
			}
			byte[] back = new byte[cipher.Length];
			new CFB(cam, iv).Decrypt(cipher, back);
			Assert.Equal(plain, back);
		}

		[Fact]
		public void ZlibRoundTripsAndRefusesWhatIsNotZlib()
		{
			byte[] data = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat("abc", 1000)));
			byte[] packed = Zlib.Compress(data);
			Assert.Equal(0x78, packed[0]);
			Assert.Equal(0, ((packed[0] << 8) | packed[1]) % 31);
			Assert.True(packed.Length < data.Length);
			// Adler-32 of the data, big-endian, closes the stream.
			uint a = 1, b = 0;
			foreach (byte x in data) { a = (a + x) % 65521; b = (b + a) % 65521; }
			Assert.Equal(BE((int)((b << 16) | a)), packed.Skip(packed.Length - 4).ToArray());
			Assert.Equal(data, Zlib.Decompress(Pad16(packed)));	// block padding after it is ignored
			Assert.Null(Zlib.Decompress(new byte[] { 1, 2, 3 }));
			Assert.Null(Zlib.Decompress(null));
		}

		[Fact]
		public void HttpQueryBuildsUrlencodedAndMultipartBodies()
		{
			var q = new HttpQuery();
			q.Start(false);
			q.AddQueryParam("cver", "1.0 b&c");
			q.AddQueryParam("n", 42u);
			q.AddQueryParam("k", new byte[] { 0x00, 0x41, 0xff }, 2u);
			Assert.True(q.End());
			Assert.False(q.IsMultipart());
			Assert.Equal(3, q.GetParamNums());
			Assert.Equal("cver=1.0%20b%26c&n=42&k=%00A", Encoding.ASCII.GetString(q.GetQuery(), 0, (int)q.GetQuerySize()));

			var m = new HttpQuery(16);
			m.Start();
			m.AddQueryParam("loginkey", new byte[] { 1, 2, 3, 4 }, 4u);
			m.AddQueryParam("use_php", "True");
			Assert.True(m.End());
			Assert.True(m.IsMultipart());
			var fields = Multipart(m.GetQuery(), m.GetBoundary());
			Assert.Equal(new byte[] { 1, 2, 3, 4 }, fields["loginkey"]);
			Assert.Equal("True", Encoding.UTF8.GetString(fields["use_php"]));
			Assert.EndsWith("--" + m.GetBoundary() + "--\r\n", Encoding.ASCII.GetString(m.GetQuery()));

			var n = new HttpQuery();
			Assert.False(n.AddQueryParam("x", "before Start"));
			Assert.False(n.End());
			n.Start();
			Assert.False(n.AddQueryParam("k", new byte[2], 3u));	// longer than the data
		}

		[Fact]
		public void PackersRoundTripWhatTheyHandle()
		{
			var tbl = new Dictionary<object, object> {
				{ 4865u, new object[] { 1, -1, -33, 200, 70000, 5000000000L, 1.5f, 2.25, true, null } },
				{ "name", new string('x', 40) },
			};
			for (int i = 0; i < 20; i++) tbl.Add(100000 + i, (uint)i);		// map16
			byte[] bytes = new BoxingPacker().Pack(tbl);

			var back = (Dictionary<object, object>)new BoxingPacker().Unpack(bytes);
			var list = (object[])back[4865u];								// a uint key comes back as uint
			Assert.Equal(new object[] { 1, -1, -33, 200, 70000, 5000000000L, 1.5f, 2.25, true, null }, list);
			byte[] nameKey = back.Keys.OfType<byte[]>().Single();			// a string comes back as its bytes
			Assert.Equal("name", Encoding.UTF8.GetString(nameKey));
			Assert.Equal(new string('x', 40), Encoding.UTF8.GetString((byte[])back[nameKey]));
			Assert.Equal(19, back[100019]);									// a small uint is a fixnum: int
			Assert.Equal(22, back.Count);

			// Custom: every integer as int, raws as bytes; String: raws as strings.
			var custom = (Dictionary<object, object>)new CustomBoxingPacker().Unpack(bytes);
			Assert.Equal(200, ((object[])custom[4865])[3]);					// the uint16 key is an int here
			Assert.Equal("name", Encoding.UTF8.GetString(custom.Keys.OfType<byte[]>().Single()));
			var strings = (Dictionary<object, object>)new StringBoxingPacker().Unpack(bytes);
			Assert.Equal(new string('x', 40), strings["name"]);

			// Strict: Storage's int keys come back as int.
			var save = new Dictionary<object, object> { { "score".GetHashCode(), 12 }, { "names".GetHashCode(), new[] { "a", "b" } } };
			var strict = new StrictTypePacker();
			byte[] saved = strict.Pack(save);
			var loaded = (Dictionary<object, object>)strict.Unpack(saved, 0, saved.Length);
			Assert.Equal(12, loaded["score".GetHashCode()]);
			Assert.Equal("b", Encoding.UTF8.GetString((byte[])((object[])loaded["names".GetHashCode()])[1]));

			Assert.Throws<FormatException>(() => new BoxingPacker().Unpack(new byte[0]));
		}

		static byte[] Hex(string s)
		{
			return Enumerable.Range(0, s.Length / 2).Select(i => Convert.ToByte(s.Substring(i * 2, 2), 16)).ToArray();
		}
	}
}
