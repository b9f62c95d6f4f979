using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// テキストを TEXT_ID の番号で引く. 番号の上位 6 ビット (id &gt;&gt; 26) が TextResNN の NN で,
/// パックがインストールしたファイル "textresNN" (NN は 2 桁の 16 進) に入っている.
/// ファイルの形: int32 件数, 各件ごとに uint32 ID, int32 バイト数, 本文 (UTF-8). 数値はリトルエンディアン.
/// どのファイルにも無いテキストは ID の数字を返す.
/// </summary>
public static class TextManager
{
	public enum TXT_UI_MENUEVENT_T : uint
	{
		ETC = 524357,	// UI_MAINMENU の続き
	}

	private const string FILE_PREFIX = "textres";

	private static Dictionary<uint, Dictionary<uint, string>> s_tables = new Dictionary<uint, Dictionary<uint, string>>();

	public static string FileName(uint category)
	{
		return FILE_PREFIX + category.ToString("x2");
	}

	public static string Get(uint id)
	{
		string text;
		if (GetTable(id >> 26).TryGetValue(id, out text)) {
			return text;
		}
		return id.ToString();
	}

	/// <summary>
	/// 読み込んだ表を捨てる (差分データのインストール後に読み直す)
	/// </summary>
	public static void ClearCache()
	{
		s_tables.Clear();
	}

	private static Dictionary<uint, string> GetTable(uint category)
	{
		Dictionary<uint, string> table;
		if (s_tables.TryGetValue(category, out table)) {
			return table;
		}
		table = new Dictionary<uint, string>();
		byte[] data = FileUtil.Load(FileName(category));
		if (data != null) {
			try {
				using (BinaryReader br = new BinaryReader(new MemoryStream(data))) {
					int count = br.ReadInt32();
					for (int i = 0; i < count; i++) {
						uint id = br.ReadUInt32();
						int len = br.ReadInt32();
						table[id] = Encoding.UTF8.GetString(br.ReadBytes(len));
					}
				}
			} catch (Exception e) {
				DebugUtil.LogError("TextManager: " + FileName(category) + ": " + e.Message);
			}
		}
		s_tables[category] = table;
		return table;
	}
}
