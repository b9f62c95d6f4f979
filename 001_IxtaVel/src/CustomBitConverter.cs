/*
 * Writes primitive values into a byte array and reads them back with BitConverter, so the byte
 * order is the machine's own. Each writer and reader takes a shared cursor by ref, moves it past
 * the value and returns the byte count. Callers must therefore read fields in exactly the order
 * they wrote them. Bool arrays are packed eight to a byte, and padding and raw copies move the
 * cursor in the same way. The caller must size the buffer, because an offset running past the end
 * throws.
 */
using System;

public static class CustomBitConverter {
	#region Set Data sub functions
	public static int GetBytes(byte[] buffer, ref int offset, byte data) {
		buffer[offset] = data;
		offset  += 1;
		return 0x1;
	}
	
	public static int GetBytes(byte[] buffer, ref int offset, bool data) {
		// BitConverter gives a one-byte array for a bool, so this writes 1 for true and 0 for
		// false.
		byte[] work = BitConverter.GetBytes(data);
		work.CopyTo(buffer, offset);
		offset += 0x1;
		return 0x1;
	}
	
	public static int GetBytes(byte[] buffer, ref int offset, char data) {
		byte[] work = BitConverter.GetBytes(data);
		work.CopyTo(buffer, offset);
		offset += 0x2;
		return 0x2;
	}
	
	public static int GetBytes(byte[] buffer, ref int offset, double data) {
		byte[] work = BitConverter.GetBytes(data);
		work.CopyTo(buffer, offset);
		offset += 0x8;
		return 0x8;
	}
	
	public static int GetBytes(byte[] buffer, ref int offset, Int16 data) {
		byte[] work = BitConverter.GetBytes(data);
		work.CopyTo(buffer, offset);
		offset += 0x2;
		return 0x2;
	}
	
	public static int GetBytes(byte[] buffer, ref int offset, Int32 data) {
		byte[] work = BitConverter.GetBytes(data);
		work.CopyTo(buffer, offset);
		offset += 0x4;
		return 0x4;
	}
	
	public static int GetBytes(byte[] buffer, ref int offset, Int64 data) {
		byte[] work = BitConverter.GetBytes(data);
		work.CopyTo(buffer, offset);
		offset += 0x8;
		return 0x8;
	}
	
	public static int GetBytes(byte[] buffer, ref int offset, Single data) {
		byte[] work = BitConverter.GetBytes(data);
		work.CopyTo(buffer, offset);
		offset += 0x4;
		return 0x4;
	}

	public static int GetBytes(byte[] buffer, ref int offset, UInt16 data) {
		byte[] work = BitConverter.GetBytes(data);
		work.CopyTo(buffer, offset);
		offset += 0x2;
		return 0x2;
	}
	
	public static int GetBytes(byte[] buffer, ref int offset, UInt32 data) {
		byte[] work = BitConverter.GetBytes(data);
		work.CopyTo(buffer, offset);
		offset += 0x4;
		return 0x4;
	}
	
	public static int GetBytes(byte[] buffer, ref int offset, UInt64 data) {
		byte[] work = BitConverter.GetBytes(data);
		work.CopyTo(buffer, offset);
		offset += 0x8;
		return 0x8;
	}
	#endregion
	
	#region Get Data sub functions
	public static int FromBytes(byte[] buffer, ref int offset, out byte data) {
		data = buffer[offset];
		offset += 0x1;
		return 0x1;
	}
	
	public static int FromBytes(byte[] buffer, ref int offset, out bool data) {
		// ToBoolean returns true for any nonzero byte, so values other than 0 or 1 still read back
		// as true.
		data = BitConverter.ToBoolean(buffer, offset);
		offset += 0x1;
		return 0x1;
	}
	
	public static int FromBytes(byte[] buffer, ref int offset, out char data) {
		data = BitConverter.ToChar(buffer, offset);
		offset += 0x2;
		return 0x2;
	}
	
	public static int FromBytes(byte[] buffer, ref int offset, out double data) {
		data = BitConverter.ToDouble(buffer, offset);
		offset += 0x8;
		return 0x8;
	}
	
	public static int FromBytes(byte[] buffer, ref int offset, out Int16 data) {
		data = BitConverter.ToInt16(buffer, offset);
		offset += 0x2;
		return 0x2;
	}
	
	public static int FromBytes(byte[] buffer, ref int offset, out Int32 data) {
		data = BitConverter.ToInt32(buffer, offset);
		offset += 0x4;
		return 0x4;
	}
	
	public static int FromBytes(byte[] buffer, ref int offset, out Int64 data) {
		data = BitConverter.ToInt64(buffer, offset);
		offset += 0x8;
		return 0x8;
	}
	
	public static int FromBytes(byte[] buffer, ref int offset, out Single data) {
		data = BitConverter.ToSingle(buffer, offset);
		offset += 0x4;
		return 0x4;
	}
	
	public static int FromBytes(byte[] buffer, ref int offset, out UInt16 data) {
		data = BitConverter.ToUInt16(buffer, offset);
		offset += 0x2;
		return 0x2;
	}
	
	public static int FromBytes(byte[] buffer, ref int offset, out UInt32 data) {
		data = BitConverter.ToUInt32(buffer, offset);
		offset += 0x4;
		return 0x4;
	}
	
	public static int FromBytes(byte[] buffer, ref int offset, out UInt64 data) {
		data = BitConverter.ToUInt64(buffer, offset);
		offset += 0x8;
		return 0x8;
	}
	#endregion
	
	/// <summary>
	/// Rounds up to whole bytes, matching the packing below. For example, 9 flags need (9+7)/8 = 2
	/// bytes, and 0 flags need 0 bytes.
	/// </summary>
	public static int GetBoolArraySize(int size) {
		return ((size + 0x7) / 0x8);
	}
	
	
	/// <summary>
	/// Index i goes to bit i mod 8 of its byte, with the lowest index in the lowest bit. For 10
	/// flags, indices 0 to 7 fill the first byte and 8 and 9 land in bits 0 and 1 of the second.
	/// The return value equals how far the cursor moved.
	/// </summary>
	public static int GetBytes(byte[] buffer, ref int offset, bool[] src) {
		int size = (src.Length + 7) / 8;
		int buf = 0;
		for(int i = 0; i < src.Length; i++) {
			if(src[i])
				buf |= (1 << (i & 0x7));
			// The byte is flushed after its eighth bit, and buf is cleared for the next group.
			if((i & 0x7) == 0x7) {
				buffer[offset ++] = (byte)buf;
				buf = 0;
			}
		}
		// A final partial byte is written with its unused high bits left at zero.
		if((src.Length & 0x7) != 0)
			buffer[offset ++] = (byte)buf;
		
		return size;
	}
	
	/// <summary>
	/// The length of dest decides how many flags are read. The caller must allocate it with the
	/// count that was written, or the cursor ends up misaligned.
	/// </summary>
	public static int FromBytes(byte[] buffer, ref int offset, bool[] dest) {
		int size = (dest.Length + 7) / 8;
		int index = 0;
		int cnt = dest.Length;
		
		for(int i = 0; i < size; i++) {
			int buf = buffer[offset ++];
			
			// The last byte yields only the remaining flags. For 10 flags the second byte gives 2
			// values, and its upper 6 bits are ignored.
			int work = cnt >= 8 ? 8 : cnt;
			for(int j = 0; j < work; j++)
				dest[index ++] = (buf & (1 << j)) != 0;
			cnt -= work;
		}
		
		return size;
	}
	

	/// <summary>
	/// When size is zero or negative, nothing is written and the cursor does not move.
	/// </summary>
	public static int SetPadding(byte[] buffer, ref int offset, int size) {
		for(int i = 0; i < size; i++)
			buffer[offset ++] = 0x0;
		
		return size;
	}
	
	/// <summary>
	/// Copies size bytes from buffer into dest and advances both cursors, so each side can carry on
	/// from where the copy ended.
	/// </summary>
	public static int CopyBytes(byte[] buffer, ref int offset, byte[] dest, ref int dest_offset, int size) {
		for(int i = 0; i < size; i++)
			dest[dest_offset ++] = buffer[offset ++];
		
		return size;
	}
}
