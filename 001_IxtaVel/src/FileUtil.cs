using System;
using System.IO;
using UnityEngine;

/// <summary>
/// 端末の保存フォルダ (Application.persistentDataPath) のファイル操作.
/// sub が true なら DL したデータの置き場 (サブフォルダ), false なら直下 (インストールしたデータ).
/// Load は保存フォルダに無ければ Resources の TextAsset を読む.
/// </summary>
public static class FileUtil
{
	/// <summary>
	/// DL したデータを置くサブフォルダ名
	/// </summary>
	public const string SUB_DIR = "dl";

	public static string GetFullPath(string filename, bool sub = false)
	{
		string dir = Application.persistentDataPath;
		if (sub) {
			dir = Path.Combine(dir, SUB_DIR);
		}
		return Path.Combine(dir, filename);
	}

	public static string GetFullPath(uint crc, bool sub = false)
	{
		return GetFullPath(CrcToName(crc), sub);
	}

	/// <summary>
	/// CRC で置くファイルの名前 (8 桁の 16 進)
	/// </summary>
	public static string CrcToName(uint crc)
	{
		return crc.ToString("x8");
	}

	public static bool IsExists(string filename, bool sub = false)
	{
		return File.Exists(GetFullPath(filename, sub));
	}

	public static bool IsExists(uint crc, bool sub = false)
	{
		return IsExists(CrcToName(crc), sub);
	}

	/// <summary>
	/// ファイルの大きさ. 無ければ 0
	/// </summary>
	public static long Length(string filename, bool sub = false)
	{
		FileInfo info = new FileInfo(GetFullPath(filename, sub));
		return info.Exists ? info.Length : 0;
	}

	/// <summary>
	/// 保存フォルダから読む. 無ければ Resources の TextAsset, それも無ければ null
	/// </summary>
	public static byte[] Load(string filename, bool sub = false)
	{
		string path = GetFullPath(filename, sub);
		try {
			if (File.Exists(path)) {
				return File.ReadAllBytes(path);
			}
		} catch (Exception e) {
			DebugUtil.LogError("FileUtil.Load: " + path + ": " + e.Message);
			return null;
		}
		TextAsset asset = Resources.Load(filename, typeof(TextAsset)) as TextAsset;
		return (asset != null) ? asset.bytes : null;
	}

	/// <summary>
	/// 保存する. overwrite が false で既にあれば書かない. 0: 成功, -1: 失敗
	/// </summary>
	public static int Save(string filename, byte[] data, bool overwrite, bool sub = false)
	{
		string path = GetFullPath(filename, sub);
		try {
			if (!overwrite && File.Exists(path)) {
				return -1;
			}
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, data ?? new byte[0]);
		} catch (Exception e) {
			DebugUtil.LogError("FileUtil.Save: " + path + ": " + e.Message);
			return -1;
		}
		return 0;
	}

	public static bool Delete(string filename, bool sub = false)
	{
		string path = GetFullPath(filename, sub);
		try {
			if (File.Exists(path)) {
				File.Delete(path);
			}
		} catch (Exception e) {
			DebugUtil.LogError("FileUtil.Delete: " + path + ": " + e.Message);
			return false;
		}
		return true;
	}
}
