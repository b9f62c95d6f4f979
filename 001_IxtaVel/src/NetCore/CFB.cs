/*
 * Decrypts data in cipher feedback mode, block by block, with a Camellia block cipher. Each
 * keystream block is the cipher applied to the feedback register. The register starts as the IV
 * and is then replaced by the previous ciphertext block.
 */
using System.Text;

namespace NetCore
{
	// ------------------------------------------------------------------------
	// CFB モード (ブロック単位のフィードバック)
	//	暗号器は暗号化方向で Init() 済みのものを渡す(復号でも暗号化方向を使う)。
	//	最後の半端なブロックは鍵ストリームの先頭だけを使う。
	public class CFB
	{
		private Camellia	m_cipher;
		private byte[]		m_iv;

		//	iv	: 初期ベクタ (ASCII、ブロック長)
		public CFB(Camellia cipher, string iv)
		{
			m_cipher = cipher;
			m_iv = Encoding.ASCII.GetBytes(iv);
		}

		// ------------------------------------------------------------------------
		// 復号 (dst は src と同じ長さ以上)
		public void Decrypt(byte[] src, byte[] dst)
		{
			int block = m_cipher.GetBlockSize();
			byte[] feedback = new byte[block];
			byte[] stream = new byte[block];
			// The IV string must supply at least one block of ASCII bytes, or BlockCopy throws.
			System.Buffer.BlockCopy(m_iv, 0, feedback, 0, block);

			for( int pos = 0; pos < src.Length; pos += block ) {
				m_cipher.ProcessBlock(feedback, 0, stream, 0);
				int n = System.Math.Min(block, src.Length - pos);
				for( int i = 0; i < n; i++ ) {
					// The feedback takes the ciphertext byte, not the output, as decryption
					// requires; with a 16-byte block and 20 input bytes, the second pass uses only
					// the first 4 keystream bytes.
					feedback[i] = src[pos + i];
					dst[pos + i] = (byte)(src[pos + i] ^ stream[i]);
				}
			}
		}
	}
}
