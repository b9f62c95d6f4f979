// Stand-in for the MessagePack library's MsgPackWriter: writes MessagePack items to a stream,
// as the game's BoxingPacker calls it. Signed values get signed codes and unsigned values
// unsigned codes, each in the shortest form that holds the value.
using System;
using System.IO;
using System.Text;

namespace MsgPack
{
	public class MsgPackWriter
	{
		Stream _strm;

		public MsgPackWriter(Stream strm)
		{
			_strm = strm;
		}

		public void WriteNil()
		{
			_strm.WriteByte(0xc0);
		}

		public void Write(bool x)
		{
			_strm.WriteByte(x ? (byte)0xc3 : (byte)0xc2);
		}

		public void Write(byte x) { Write((ulong)x); }
		public void Write(ushort x) { Write((ulong)x); }
		public void Write(uint x) { Write((ulong)x); }

		public void Write(ulong x)
		{
			if (x <= 0x7f) {
				_strm.WriteByte((byte)x);
			} else if (x <= byte.MaxValue) {
				_strm.WriteByte(0xcc);
				_strm.WriteByte((byte)x);
			} else if (x <= ushort.MaxValue) {
				WriteBE(0xcd, x, 2);
			} else if (x <= uint.MaxValue) {
				WriteBE(0xce, x, 4);
			} else {
				WriteBE(0xcf, x, 8);
			}
		}

		public void Write(sbyte x) { Write((long)x); }
		public void Write(short x) { Write((long)x); }
		public void Write(int x) { Write((long)x); }

		public void Write(long x)
		{
			if (x >= 0 && x <= 0x7f) {
				_strm.WriteByte((byte)x);
			} else if (x < 0 && x >= -32) {
				_strm.WriteByte((byte)(sbyte)x);
			} else if (x >= sbyte.MinValue && x <= sbyte.MaxValue) {
				_strm.WriteByte(0xd0);
				_strm.WriteByte((byte)(sbyte)x);
			} else if (x >= short.MinValue && x <= short.MaxValue) {
				WriteBE(0xd1, (ulong)x, 2);
			} else if (x >= int.MinValue && x <= int.MaxValue) {
				WriteBE(0xd2, (ulong)x, 4);
			} else {
				WriteBE(0xd3, (ulong)x, 8);
			}
		}

		public void Write(float x)
		{
			WriteBE(0xca, BitConverter.ToUInt32(BitConverter.GetBytes(x), 0), 4);
		}

		public void Write(double x)
		{
			WriteBE(0xcb, (ulong)BitConverter.DoubleToInt64Bits(x), 8);
		}

		/// <summary>A string goes out as a raw of its UTF-8 bytes.</summary>
		public void Write(string x)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(x);
			WriteHeader(0xa0, 0x1f, 0xda, 0xdb, bytes.Length);
			_strm.Write(bytes, 0, bytes.Length);
		}

		public void WriteArrayHeader(int count)
		{
			WriteHeader(0x90, 0x0f, 0xdc, 0xdd, count);
		}

		public void WriteMapHeader(int count)
		{
			WriteHeader(0x80, 0x0f, 0xde, 0xdf, count);
		}

		void WriteHeader(byte fix, int fixMax, byte code16, byte code32, int count)
		{
			if (count <= fixMax) {
				_strm.WriteByte((byte)(fix | count));
			} else if (count <= ushort.MaxValue) {
				WriteBE(code16, (ulong)count, 2);
			} else {
				WriteBE(code32, (ulong)count, 4);
			}
		}

		void WriteBE(byte code, ulong x, int size)
		{
			_strm.WriteByte(code);
			for (int i = size - 1; i >= 0; i--) {
				_strm.WriteByte((byte)(x >> (8 * i)));
			}
		}
	}
}
