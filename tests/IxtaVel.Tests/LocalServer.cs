using System;
using System.Net;
using System.Net.Sockets;

namespace IxtaVel.Tests
{
	/// <summary>
	/// The server stand-in (stubs/Server) in-process on a free port of 127.0.0.1, with the game's
	/// ENTRY request pointed at it (IXTAVEL_ENTRY_URL).
	/// </summary>
	static class LocalServer
	{
		public static IxtaVelServer.Program Start()
		{
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			var server = new IxtaVelServer.Program();
			server.Start(port);
			Environment.SetEnvironmentVariable("IXTAVEL_ENTRY_URL", server.EntryUrl);
			return server;
		}
	}
}
