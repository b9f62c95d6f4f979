using Xunit;

namespace IxtaVel.Tests
{
	// The restaurant's local save (RestaurantLocalSaveData) writes and reads its records field by
	// field through CustomBitConverter: each call must move the offset by the field's size.
	public class LocalSaveTests
	{
		[Fact]
		public void FieldsWrittenInSequenceReadBackInSequence()
		{
			var buffer = new byte[32];
			int offset = 0;
			CustomBitConverter.GetBytes(buffer, ref offset, (byte)7);
			CustomBitConverter.GetBytes(buffer, ref offset, -12345);
			CustomBitConverter.GetBytes(buffer, ref offset, 1234567890123L);
			CustomBitConverter.GetBytes(buffer, ref offset, true);
			Assert.Equal(1 + 4 + 8 + 1, offset);

			offset = 0;
			CustomBitConverter.FromBytes(buffer, ref offset, out byte b);
			CustomBitConverter.FromBytes(buffer, ref offset, out int i);
			CustomBitConverter.FromBytes(buffer, ref offset, out long l);
			CustomBitConverter.FromBytes(buffer, ref offset, out bool flag);
			Assert.Equal((byte)7, b);
			Assert.Equal(-12345, i);
			Assert.Equal(1234567890123L, l);
			Assert.True(flag);
			Assert.Equal(14, offset);
		}
	}
}
