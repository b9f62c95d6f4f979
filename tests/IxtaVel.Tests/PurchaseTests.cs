using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

namespace IxtaVel.Tests
{
	/// <summary>
	/// The paid jewel purchase and the receipt confirm, run by the game's JewelPurchase and
	/// JewelConfirm in the frame loop against the billing stand-in (set paid by the test's own call)
	/// and a listener on 127.0.0.1 that answers the store requests in the binary layouts the Req
	/// classes read. The unpaid purchase from the jewel menu is played in ShopPlayTests.
	/// </summary>
	[Collection("Player")]
	public class PurchaseTests : IDisposable
	{
		static readonly byte[] TICKET = Bytes(20, 1);

		readonly HttpListener m_listener = new HttpListener();
		readonly string m_base;
		readonly Dictionary<string, int> m_hits = new Dictionary<string, int>();
		readonly string m_dataDir = Path.Combine(Path.GetTempPath(), "ixtavel-purchase-" + Guid.NewGuid().ToString("N"));

		public PurchaseTests()
		{
			Directory.CreateDirectory(m_dataDir);
			Environment.SetEnvironmentVariable("IXTAVEL_DATA_DIR", m_dataDir);
			Player.Reset();

			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			m_base = "http://127.0.0.1:" + port + "/";
			m_listener.Prefixes.Add(m_base);
			m_listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();

			ReqUrlTable.Update(ReqUrlTable.URL_ID.PURCHASE_GOOGLE_STORE_RESERVE, m_base + "reserve");
			ReqUrlTable.Update(ReqUrlTable.URL_ID.PURCHASE_GOOGLE_STORE_CONFIRM, m_base + "confirm");
			ReqUrlTable.Update(ReqUrlTable.URL_ID.COMMUNICATE, m_base + "communicate");

			HttpRequestManager.ClearError();
			global::UserData.Initialize();
			global::UserData.SetLoginKey(new byte[20]);
			global::UserData.SetSimpleUserData(new SimpleUserData { wallet_type = (uint)OTHER_WALLET_TYPE.GOOGLE });
			CommunicateManager.Initialize();
			Player.Placeholder("HUDCamera");
			Player.Placeholder("SoundPlayer");
			new GameObject("PartyTrackLaunch").AddComponent<PartyTrackLaunch>();
		}

		public void Dispose()
		{
			// requests still under way finish against this listener, and leave no error behind
			DateTime until = DateTime.UtcNow.AddSeconds(10);
			while (HttpRequestManager.IsBusy() && DateTime.UtcNow < until) {
				Thread.Sleep(10);
			}
			HttpRequestManager.ClearError();
			m_listener.Close();
			Player.Reset();
			Environment.SetEnvironmentVariable("IXTAVEL_DATA_DIR", null);
			try { Directory.Delete(m_dataDir, true); } catch (IOException) { }
		}

		[Fact]
		public void PaidPurchaseIsStoredConsumedThenConfirmedByTheServer()
		{
			JewelWork.SetProductList(new JewelShopProductList {
				total_num = 1,
				list = new[] { new JewelShopProductData { id = 7, price = 120 } },
			});
			new GameObject("JewelConfirm").AddComponent<JewelConfirm>();
			JewelPurchase purchase = new GameObject("JewelPurchase").AddComponent<JewelPurchase>();
			Player.Frame();

			InAppBillingManager.SetPurchaseForTest("sig", "receipt");
			purchase.StartPurchase(7, null);
			RunUntil(() => Hits("confirm") == 1 && !JewelWork.ExistsGooglePurchaseInfo());

			// the receipt was kept until the server confirmed it, and the store purchase consumed
			Assert.Equal(0, InAppBillingManager.Instance.GetPurchaseListNum());
			Assert.Equal(1, Hits("reserve"));
		}

		[Fact]
		public void StoredReceiptIsFoundAndConfirmedAtTheNextStart()
		{
			byte[] signature = Encoding.ASCII.GetBytes("sig");
			byte[] receipt = Encoding.ASCII.GetBytes(Convert.ToBase64String(Encoding.ASCII.GetBytes("receipt")));
			Assert.True(JewelWork.SaveGooglePurchaseInfo(new PurchaseGoogleStoreReceiptData(Bytes(20, 50), signature, receipt), 120));

			JewelConfirm confirm = new GameObject("JewelConfirm").AddComponent<JewelConfirm>();
			Player.Frame();

			// as the title does at its start
			Assert.True(confirm.CheckReceipt());
			Assert.True(confirm.StartConfirm(false));
			Assert.True(confirm.IsBusy);

			// OK on "an unregistered purchase is left": restore reserves a new ticket, then confirm
			RunUntil(() => IxtaVelHost.Program.Find("BtnLargeOK") != null);
			Assert.Null(IxtaVelHost.Program.Tap("BtnLargeOK"));
			RunUntil(() => confirm.IsConfirmed && (IxtaVelHost.Program.Find("BtnLargeOK") != null || confirm.IsFinished));

			Assert.Equal(1, Hits("reserve"));
			Assert.Equal(1, Hits("confirm"));
			Assert.False(JewelWork.ExistsGooglePurchaseInfo());
		}

		void Serve()
		{
			while (m_listener.IsListening) {
				HttpListenerContext ctx;
				try {
					ctx = m_listener.GetContext();
				} catch (Exception) {
					return;
				}
				string path = ctx.Request.Url.AbsolutePath.Trim('/');
				lock (m_hits) {
					int n;
					m_hits.TryGetValue(path, out n);
					m_hits[path] = n + 1;
				}
				byte[] body;
				if (path == "reserve") {
					// error 0, a 20-byte ticket, a 64-byte NUL-padded store product id
					body = new byte[4 + 20 + 64];
					Array.Copy(TICKET, 0, body, 4, 20);
					byte[] sku = Encoding.ASCII.GetBytes("sku7");
					Array.Copy(sku, 0, body, 24, sku.Length);
				} else if (path == "confirm") {
					// error 0 and a 48-byte name
					body = new byte[4 + 48];
				} else {
					ctx.Response.StatusCode = 503;
					body = new byte[0];
				}
				ctx.Response.ContentLength64 = body.Length;
				ctx.Response.OutputStream.Write(body, 0, body.Length);
				ctx.Response.Close();
			}
		}

		int Hits(string path)
		{
			lock (m_hits) {
				int n;
				m_hits.TryGetValue(path, out n);
				return n;
			}
		}

		static void RunUntil(Func<bool> done)
		{
			DateTime until = DateTime.UtcNow.AddSeconds(30);
			while (!done()) {
				Assert.True(DateTime.UtcNow < until, "timed out");
				Player.Frame();
				Thread.Sleep(5);
			}
		}

		static byte[] Bytes(int length, int first)
		{
			byte[] bytes = new byte[length];
			for (int i = 0; i < length; i++) {
				bytes[i] = (byte)(first + i);
			}
			return bytes;
		}
	}
}
