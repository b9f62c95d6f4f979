using System.Diagnostics;
using System.Threading;
using NetCore;
using Xunit;

namespace IxtaVel.Tests
{
	/// <summary>
	/// The request layer's error path as the game joins it (CommunicateManager, HttpRequestManager):
	/// a request that cannot be sent reports to its callback and frees the queue.
	/// </summary>
	[Collection("network")]
	public class NetworkTests
	{
		public NetworkTests()
		{
			HttpRequestManager.ClearError();
			CommunicateManager.Initialize();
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
	}
}
