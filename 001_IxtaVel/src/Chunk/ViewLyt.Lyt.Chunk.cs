/*
 * Splits a byte buffer into back-to-back records of little-endian uint id, int length and that
 * many bytes, handing each id and payload to the handler in order.
 */
namespace Chunk
{
	using System.IO;

	public class Parser
	{
		public Parser()
		{
		}

		public void Parse ( byte[] data, Handler handler )
		{
			MemoryStream istream = new MemoryStream ( data );
			BinaryReader br = new BinaryReader ( istream );

			while ( istream.Position < istream.Length ) {
				uint id = br.ReadUInt32 ( );
				int length = br.ReadInt32 ( );

				byte[] chunk = br.ReadBytes ( length );

				handler.StartChunk ( id, chunk );
			}

			br.Close();
		}
	}
}
