/*
 * Computes 32-bit CRC checksums of byte arrays and UTF-8 strings, and XORs data in place with a
 * byte stream from System.Random seeded by a key.
 */
using System;
using System.Text;
/// <summary>
/// 文字列を元にしたCRC値、暗号化用の補助クラスを実装
/// </summary>
public class StringCRC
{
	public StringCRC()
	{
	}
	
	#region public method
	/// <summary>
	/// バイト配列の値から、CRC値算出
	/// </summary>
	/// <param name='data'>
	/// 値が入っているバイト配列
	/// </param>
	/// <param name='ofs'>
	/// 参照し始めるオフセット値（省略可）
	/// </param>
	/// <returns>
	/// CRC値
	/// </returns>
	public static int Calc(byte[] data, int ofs=0)
	{
		// Bitwise CRC, most significant bit first: each byte enters the top 8 bits, then eight
		// shifts XOR in the polynomial constant whenever the top bit is set. The register starts
		// as all ones and is inverted on return. Bytes are read from ofs to the end.
		uint temp = 0xFFFFFFFF;
		int maxdata = data.Length - ofs;
		for(int i=0; i<maxdata; ++i)
		{
			temp ^= (uint)data[i + ofs] << 24;
			for(int n=0; n<8; ++n)
			{
				uint bit = temp & 0x80000000;
				if(bit > 0) {
					temp = (temp << 1) ^ 0x04C11DB7;
				}else{
					temp <<= 1;
				}
			}
		}
		return (int)temp ^ -1;
	}

	/// <summary>
	/// 文字列からCRC値算出
	/// </summary>
	/// <returns>
	/// CRC値
	/// </returns>
	public static int Calc(string str)
	{
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(str);
		
		return Calc(bytes, 0);
	}

	/// <summary>
	/// 暗号化
	///  第１引数の配列を第２引数の暗号キーで暗号化
	///  同じキーでもう一度呼ぶと元に戻る
	/// </summary>
	/// <param name='data'>
	/// 暗号化する値が入っているバイト配列（この配列が作り変えられる）
	/// </param>
	/// <param name='key'>
	/// 暗号キー
	/// </param>
	public static void Encrypt(ref byte[] data, string key)
	{
		// The seed is the sum of the key's UTF-8 bytes.
		int seed = 0;
		byte[] keybuf = System.Text.Encoding.UTF8.GetBytes(key);
		for(int i=0; i<keybuf.Length; ++i ) {
			seed += keybuf[i];
		}
		System.Random rnd = new System.Random(seed);
		for(int i=0; i<data.Length; ++i) {
			data[i] = (byte)(data[i] ^ rnd.Next(0, 256));
		}
	}
	#endregion
}
