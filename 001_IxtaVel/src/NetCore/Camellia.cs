using System.Text;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace NetCore
{
	// ------------------------------------------------------------------------
	// Camellia ブロック暗号 (16 bytes ブロック、鍵は 16/24/32 bytes)
	//	処理は BouncyCastle の CamelliaEngine に任せる。
	public class Camellia
	{
		private CamelliaEngine	m_engine = new CamelliaEngine();

		public Camellia()
		{
		}

		// ------------------------------------------------------------------------
		// 初期化
		//	encrypt	: true(暗号化), false(復号)
		//	key		: 鍵 (ASCII)
		public void Init(bool encrypt, string key)
		{
			Init(encrypt, Encoding.ASCII.GetBytes(key));
		}

		public void Init(bool encrypt, byte[] key)
		{
			m_engine.Init(encrypt, new KeyParameter(key));
		}

		public int GetBlockSize()
		{
			return m_engine.GetBlockSize();
		}

		// ------------------------------------------------------------------------
		// 1ブロック処理 (in と out は同じ配列でもよい)
		public int ProcessBlock(byte[] input, int inOff, byte[] output, int outOff)
		{
			return m_engine.ProcessBlock(input, inOff, output, outOff);
		}
	}
}
