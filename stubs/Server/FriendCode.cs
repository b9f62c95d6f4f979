// Part of the stand-in for the game's server (see Program.cs): the direct GET_OTHERS_USER_DATA
// request by friend code (IxtaVel/ReqGetOthersUserData.cs, peer_fcode), which finds the player the
// AUTH reply gave that code.
using System;
using System.Linq;

namespace IxtaVelServer
{
	public static partial class Communicate
	{
		// NetCore.HTTP_ERROR: no player has the friend code.
		const uint ERROR_NO_FCODE = 0x1040;

		/// <summary>The reply ReqGetOthersUserData reads: error, uid, name (32 bytes), shop name (64),
		/// open date, level, friends now and max, last eat count, favourite recipe (ushorts), last idol
		/// (byte), four texts (64 each), last recipe, hair, head, body (ushorts); the stand-in's are
		/// blank past the friends.</summary>
		public static byte[] OthersUserDataByCode(State state, User user, Request req)
		{
			if (user == null) return new Bin().U(ERROR_NO_LOGINKEY).ToArray();
			string code = req.Str("peer_fcode");
			var o = state.Users.FirstOrDefault(u => u.Created && u.FCode == code);
			if (o == null) return new Bin().U(ERROR_NO_FCODE).ToArray();
			Func<int, byte[]> u16 = v => new[] { (byte)(v >> 8), (byte)v };
			return new Bin().U(0).U(o.Uid).Str(o.Name, 32).Str("", 64).U(o.OpenDate)
				.Raw(u16(o.Level), 2).Raw(u16(o.Friends.Count), 2).Raw(u16(30), 2)
				.Raw(new byte[2 + 2 + 1 + 64 * 4 + 2 * 4], 2 + 2 + 1 + 64 * 4 + 2 * 4).ToArray();
		}
	}
}
