using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// 文字列と URL の組み立て.
/// </summary>
public static class StringUtil
{
	/// <summary>
	/// バイト列を 16 進の小文字にする
	/// </summary>
	public static string ByteArrayToString(byte[] data)
	{
		if (data == null) {
			return string.Empty;
		}
		StringBuilder sb = new StringBuilder(data.Length * 2);
		foreach (byte b in data) {
			sb.Append(b.ToString("x2"));
		}
		return sb.ToString();
	}

	/// <summary>
	/// %XX と '+' を戻す. XX のバイト列は encoding で文字にする
	/// </summary>
	public static string UrlDecode(string str, Encoding encoding)
	{
		if (string.IsNullOrEmpty(str)) {
			return str;
		}
		List<byte> bytes = new List<byte>();
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < str.Length; i++) {
			char c = str[i];
			if (c == '%' && i + 2 < str.Length && IsHex(str[i + 1]) && IsHex(str[i + 2])) {
				bytes.Add(Convert.ToByte(str.Substring(i + 1, 2), 16));
				i += 2;
				continue;
			}
			if (bytes.Count > 0) {
				sb.Append(encoding.GetString(bytes.ToArray()));
				bytes.Clear();
			}
			sb.Append(c == '+' ? ' ' : c);
		}
		if (bytes.Count > 0) {
			sb.Append(encoding.GetString(bytes.ToArray()));
		}
		return sb.ToString();
	}

	private static bool IsHex(char c)
	{
		return (c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F');
	}

	/// <summary>
	/// url にクエリ name=value を足す
	/// </summary>
	private static string AddQuery(string url, string name, string value)
	{
		url = url ?? string.Empty;
		return url + (url.IndexOf('?') < 0 ? "?" : "&") + name + "=" + Uri.EscapeDataString(value ?? string.Empty);
	}

	/// <summary>
	/// ログインキー付きの URL. escape が false ならキーをそのまま付ける
	/// </summary>
	public static string CreateUrl(string url, string loginkey, bool escape = true)
	{
		if (escape) {
			return AddQuery(url, "loginkey", loginkey);
		}
		url = url ?? string.Empty;
		return url + (url.IndexOf('?') < 0 ? "?" : "&") + "loginkey=" + loginkey;
	}

	/// <summary>
	/// ログイン済みかどうかも付けた URL
	/// </summary>
	public static string CreateTokiChUrl(string url, string loginkey, bool logined)
	{
		return AddQuery(CreateUrl(url, loginkey), "login", logined ? "1" : "0");
	}

	/// <summary>
	/// 所持ジュエル (有償・無償) も付けた URL
	/// </summary>
	public static string CreateLinkPageUrl(string url, string loginkey, uint jewel, uint jewel_free, bool escape)
	{
		string ret = CreateUrl(url, loginkey, escape);
		ret = AddQuery(ret, "jewel", jewel.ToString());
		return AddQuery(ret, "jewel_free", jewel_free.ToString());
	}

	/// <summary>
	/// 問い合わせページの URL (プラスパス付き)
	/// </summary>
	public static string CreateInquiryUrl(string url, string pluspass)
	{
		return AddQuery(url, "pluspass", pluspass);
	}

	/// <summary>
	/// 会話文の置き換え. 置き換える記号は今の所ないので, null を空にするだけ
	/// </summary>
	public static string ReplaceTalkMessage(string str)
	{
		return str ?? string.Empty;
	}

	/// <summary>
	/// 機種依存の折り返し. この環境では表示側が折り返した文字列をそのまま使う
	/// </summary>
	public static string WordWrap(string str)
	{
		return str ?? string.Empty;
	}

	/// <summary>
	/// 入力された文字列から, 表示できない文字 (制御文字, サロゲート) を除き, 前後の空白を詰める
	/// </summary>
	public static string ToValidString(string str)
	{
		if (str == null) {
			return string.Empty;
		}
		StringBuilder sb = new StringBuilder(str.Length);
		foreach (char c in str) {
			if (char.IsControl(c) || char.IsSurrogate(c)) {
				continue;
			}
			sb.Append(c);
		}
		return sb.ToString().Trim();
	}
}
