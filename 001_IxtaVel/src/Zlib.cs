using System;
using System.IO;
using System.IO.Compression;

/// <summary>
/// zlib (RFC 1950) streams: a 2-byte header, raw deflate data, then the Adler-32 of the plain
/// data, big-endian. The deflate part is done by System.IO.Compression.
/// </summary>
public static class Zlib
{
	public static byte[] Compress(byte[] data)
	{
		using (MemoryStream ms = new MemoryStream())
		{
			ms.WriteByte(0x78);
			ms.WriteByte(0x9c);
			using (DeflateStream ds = new DeflateStream(ms, CompressionMode.Compress, true))
			{
				ds.Write(data, 0, data.Length);
			}
			uint adler = Adler32(data);
			ms.WriteByte((byte)(adler >> 24));
			ms.WriteByte((byte)(adler >> 16));
			ms.WriteByte((byte)(adler >> 8));
			ms.WriteByte((byte)adler);
			return ms.ToArray();
		}
	}

	/// <summary>
	/// Inflates a zlib stream; anything after the deflate data (the checksum, block padding) is
	/// ignored. Returns null when data is not a zlib stream.
	/// </summary>
	public static byte[] Decompress(byte[] data)
	{
		// CMF must say deflate, and CMF*256+FLG must be a multiple of 31.
		if (data == null || data.Length < 2 || (data[0] & 0x0f) != 8 || ((data[0] << 8) | data[1]) % 31 != 0)
		{
			return null;
		}
		try
		{
			using (MemoryStream src = new MemoryStream(data, 2, data.Length - 2))
			using (DeflateStream ds = new DeflateStream(src, CompressionMode.Decompress))
			using (MemoryStream dst = new MemoryStream())
			{
				ds.CopyTo(dst);
				return dst.ToArray();
			}
		}
		catch (InvalidDataException)
		{
			return null;
		}
	}

	static uint Adler32(byte[] data)
	{
		uint a = 1, b = 0;
		foreach (byte x in data)
		{
			a = (a + x) % 65521;
			b = (b + a) % 65521;
		}
		return (b << 16) | a;
	}
}
