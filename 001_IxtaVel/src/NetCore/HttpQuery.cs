/*
 * Builds an HTTP request body in a MemoryStream. Start resets the state and picks the encoding,
 * with a fresh random boundary for multipart. Each AddQueryParam turns its value into bytes and
 * appends one part or one name=value pair. End closes a multipart body and copies the stream into
 * m_query, which GetQuery returns. Until End runs, GetQuery returns the previous result or an
 * empty array; after End, no parameters are accepted until the next Start.
 */
using System;
using System.IO;
using System.Text;

namespace NetCore
{
	// ------------------------------------------------------------------------
	// POST/GETのクエリ作成
	//	Start() → AddQueryParam()... → End() の順に呼ぶ。
	//	multipart なら multipart/form-data (boundary 区切り) の本文、
	//	そうでなければ application/x-www-form-urlencoded (name=value&...) を作る。
	//	数値は10進の文字列で、バイナリは multipart ではそのまま、urlencoded では %XX で送る。
	public class HttpQuery
	{
		private MemoryStream	m_body;				// 作成中の本文
		private byte[]			m_query;			// End()後の本文
		private bool			m_bMultipart;		// multipart/form-data か否か
		private bool			m_bStarted;			// Start()済みか
		private string			m_boundary;			// multipart 区切り
		private int				m_nParamNums;		// パラメータ数

		public HttpQuery() : this(1024u)
		{
		}

		/// <summary>
		/// A negative size is clamped to 0 before it becomes the MemoryStream's starting capacity;
		/// the stream still grows as data is written.
		/// </summary>
		public HttpQuery(int size) : this((uint)Math.Max(size, 0))
		{
		}

		public HttpQuery(uint size)
		{
			m_body = new MemoryStream((int)size);
			m_query = new byte[0];
			m_boundary = string.Empty;
		}

		// ------------------------------------------------------------------------
		// クエリ作成開始
		//	multipart	: true(multipart/form-data), false(urlencoded)
		public void Start(bool multipart = true)
		{
			m_body.SetLength(0);
			m_query = new byte[0];
			m_bMultipart = multipart;
			m_bStarted = true;
			m_nParamNums = 0;
			// The "N" format gives the GUID as 32 hex digits, so the boundary is "----" followed
			// by those digits.
			m_boundary = multipart ? "----" + Guid.NewGuid().ToString("N") : string.Empty;
		}

		public bool AddQueryParam(string name, string value)
		{
			// A null string is sent as an empty value.
			return AddParam(name, Encoding.UTF8.GetBytes(value ?? string.Empty), false);
		}

		public bool AddQueryParam(string name, int value)		{ return AddQueryParam(name, value.ToString()); }
		public bool AddQueryParam(string name, uint value)		{ return AddQueryParam(name, value.ToString()); }
		public bool AddQueryParam(string name, long value)		{ return AddQueryParam(name, value.ToString()); }
		public bool AddQueryParam(string name, ulong value)		{ return AddQueryParam(name, value.ToString()); }

		// ------------------------------------------------------------------------
		// バイナリパラメータ追加(先頭size bytes)
		public bool AddQueryParam(string name, byte[] value, uint size)
		{
			// size counts bytes from the start of value; a size larger than the array rejects the
			// parameter and returns false.
			if( value == null || size > value.Length ) {
				DebugUtil.Log("illegal binary param : "+name);
				return false;
			}
			byte[] data = new byte[size];
			Buffer.BlockCopy(value, 0, data, 0, (int)size);
			return AddParam(name, data, true);
		}

		private bool AddParam(string name, byte[] data, bool binary)
		{
			if( m_bStarted == false ) {
				DebugUtil.Log("query not started : "+name);
				return false;
			}
			if( m_bMultipart == true ) {
				// A text part gets only a Content-Disposition line, while a binary part also gets
				// a filename and an octet-stream type; the name is written unescaped.
				string head = "--"+m_boundary+"\r\n"+
						"Content-Disposition: form-data; name=\""+name+"\""+(binary ? "; filename=\""+name+"\"" : "")+"\r\n"+
						(binary ? "Content-Type: application/octet-stream\r\n" : "")+
						"\r\n";
				Write(Encoding.UTF8.GetBytes(head));
				Write(data);
				Write(Encoding.ASCII.GetBytes("\r\n"));
			} else {
				// Adding ("a", "x y") and then ("b", 1) writes "a=x%20y&b=1"; an ampersand goes
				// only before the second and later pairs.
				string pair = (m_nParamNums > 0 ? "&" : "")+Uri.EscapeDataString(name)+"="+UrlEncode(data);
				Write(Encoding.ASCII.GetBytes(pair));
			}
			m_nParamNums++;
			return true;
		}

		// ------------------------------------------------------------------------
		// クエリ作成終了
		// return	: true(成功), false(Start()されていない)
		public bool End()
		{
			if( m_bStarted == false ) {
				return false;
			}
			if( m_bMultipart == true ) {
				// The closing delimiter is the boundary with two trailing hyphens.
				Write(Encoding.ASCII.GetBytes("--"+m_boundary+"--\r\n"));
			}
			// m_query receives a copy, so clearing the stream at the next Start does not change a
			// body already returned.
			m_query = m_body.ToArray();
			m_bStarted = false;
			return true;
		}

		public byte[] GetQuery()			{ return m_query; }
		public uint GetQuerySize()			{ return (uint)m_query.Length; }
		public bool IsMultipart()			{ return m_bMultipart; }
		public string GetBoundary()			{ return m_boundary; }
		public int GetParamNums()			{ return m_nParamNums; }

		private void Write(byte[] data)
		{
			m_body.Write(data, 0, data.Length);
		}

		// 英数字と -_.~ 以外は %XX
		private static string UrlEncode(byte[] data)
		{
			StringBuilder sb = new StringBuilder(data.Length);
			foreach( byte b in data ) {
				if( (b >= 'a' && b <= 'z') || (b >= 'A' && b <= 'Z') || (b >= '0' && b <= '9') ||
					b == '-' || b == '_' || b == '.' || b == '~' ) {
					sb.Append((char)b);
				} else {
					// Every other byte, including each byte of a multi-byte UTF-8 character,
					// becomes a percent sign and two uppercase hex digits, so é is sent as %C3%A9.
					sb.Append('%').Append(b.ToString("X2"));
				}
			}
			return sb.ToString();
		}
	}
}
