// Stand-in for the MessagePack library's MsgPackReader: reads one MessagePack item at a time
// from a stream, as the game's BoxingPacker and its other packers call it.
using System;
using System.IO;

namespace MsgPack
{
	public class MsgPackReader
	{
		Stream _strm;
		byte[] _buf = new byte[8];

		public MsgPackReader(Stream strm)
		{
			_strm = strm;
		}

		/// <summary>Header of the item last read; Fix* ranges are given as their base value.</summary>
		public TypePrefixes Type { get; private set; }

		/// <summary>Element count of an array or map, pair count of a map, byte count of a raw.</summary>
		public uint Length { get; private set; }

		public int ValueSigned { get; private set; }
		public long ValueSigned64 { get; private set; }
		public uint ValueUnsigned { get; private set; }
		public ulong ValueUnsigned64 { get; private set; }
		public float ValueFloat { get; private set; }
		public double ValueDouble { get; private set; }

		/// <summary>Reads the next item's header (and its value for scalars). False at the end of the stream.</summary>
		public bool Read()
		{
			int x = _strm.ReadByte();
			if (x < 0)
				return false;
			byte b = (byte)x;

			if (b <= 0x7f) {
				Type = TypePrefixes.PositiveFixNum;
				ValueSigned = b;
				return true;
			}
			if (b >= 0xe0) {
				Type = TypePrefixes.NegativeFixNum;
				ValueSigned = (sbyte)b;
				return true;
			}
			if (b >= 0x80 && b <= 0x8f) {
				Type = TypePrefixes.FixMap;
				Length = (uint)(b & 0x0f);
				return true;
			}
			if (b >= 0x90 && b <= 0x9f) {
				Type = TypePrefixes.FixArray;
				Length = (uint)(b & 0x0f);
				return true;
			}
			if (b >= 0xa0 && b <= 0xbf) {
				Type = TypePrefixes.FixRaw;
				Length = (uint)(b & 0x1f);
				return true;
			}

			Type = (TypePrefixes)b;
			switch (Type) {
				case TypePrefixes.Nil:
				case TypePrefixes.True:
				case TypePrefixes.False:
					break;
				case TypePrefixes.Float:
					Fill(4);
					ValueFloat = BitConverter.ToSingle(BigEndian(4), 0);
					break;
				case TypePrefixes.Double:
					Fill(8);
					ValueDouble = BitConverter.ToDouble(BigEndian(8), 0);
					break;
				case TypePrefixes.UInt8:
					Fill(1);
					ValueUnsigned = _buf[0];
					break;
				case TypePrefixes.UInt16:
					Fill(2);
					ValueUnsigned = BitConverter.ToUInt16(BigEndian(2), 0);
					break;
				case TypePrefixes.UInt32:
					Fill(4);
					ValueUnsigned = BitConverter.ToUInt32(BigEndian(4), 0);
					break;
				case TypePrefixes.UInt64:
					Fill(8);
					ValueUnsigned64 = BitConverter.ToUInt64(BigEndian(8), 0);
					break;
				case TypePrefixes.Int8:
					Fill(1);
					ValueSigned = (sbyte)_buf[0];
					break;
				case TypePrefixes.Int16:
					Fill(2);
					ValueSigned = BitConverter.ToInt16(BigEndian(2), 0);
					break;
				case TypePrefixes.Int32:
					Fill(4);
					ValueSigned = BitConverter.ToInt32(BigEndian(4), 0);
					break;
				case TypePrefixes.Int64:
					Fill(8);
					ValueSigned64 = BitConverter.ToInt64(BigEndian(8), 0);
					break;
				case TypePrefixes.Raw16:
				case TypePrefixes.Array16:
				case TypePrefixes.Map16:
					Fill(2);
					Length = BitConverter.ToUInt16(BigEndian(2), 0);
					break;
				case TypePrefixes.Raw32:
				case TypePrefixes.Array32:
				case TypePrefixes.Map32:
					Fill(4);
					Length = BitConverter.ToUInt32(BigEndian(4), 0);
					break;
				default:
					throw new FormatException("unknown MessagePack header 0x" + b.ToString("x2"));
			}
			return true;
		}

		/// <summary>Reads the body of the raw whose header Read just returned.</summary>
		public int ReadValueRaw(byte[] buf, int offset, int count)
		{
			int done = 0;
			while (done < count) {
				int n = _strm.Read(buf, offset + done, count - done);
				if (n <= 0)
					throw new EndOfStreamException();
				done += n;
			}
			return done;
		}

		void Fill(int size)
		{
			ReadValueRaw(_buf, 0, size);
		}

		// The wire is big-endian; BitConverter reads in the machine's order.
		byte[] BigEndian(int size)
		{
			byte[] tmp = new byte[size];
			Array.Copy(_buf, tmp, size);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(tmp);
			return tmp;
		}
	}
}
