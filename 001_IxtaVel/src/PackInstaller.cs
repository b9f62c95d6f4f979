/*
 * Parses a pack into name, offset and size entries that point into the caller's array, then
 * deletes or writes those files through FileUtil one entry per Update call. SetData must succeed
 * before a Start method. Only the Update method matching the started mode advances, and it returns
 * to idle after the last entry. A FileUtil failure stops the run with IsError set until the next
 * SetData or Release. Progress counts written bytes only, so it stays at 0 while deleting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// パックのファイルを端末の保存フォルダ (FileUtil) へ展開する.
/// パックの形: int32 ファイル数, 各ファイルごとに int32 名前のバイト数, 名前 (UTF-8, '/' 区切りの相対パス),
/// int32 データのバイト数, データ. 数値はリトルエンディアン.
/// 削除 (パックにあるファイルを消す) とインストール (書き込む) は Update を呼ぶ毎に 1 ファイルずつ進む.
/// </summary>
public class PackInstaller
{
	private enum STATE
	{
		IDLE,
		DELETE,
		INSTALL,
		DELETE_AND_INSTALL,
	}

	private class Entry
	{
		public string name;
		public int offset;
		public int size;
	}

	private byte[] m_data;
	private List<Entry> m_entries = new List<Entry>();
	private STATE m_state = STATE.IDLE;
	private int m_index;
	private uint m_installSize;
	private uint m_installedSize;
	private bool m_error;

	/// <summary>
	/// 進み具合 (0～1)
	/// </summary>
	public float Progress
	{
		get {
			// An empty pack reads 0 from Start until the first Update returns it to idle, then
			// reads 1.
			if (m_installSize == 0) {
				return (m_state == STATE.IDLE) ? 1.0f : 0.0f;
			}
			// Example: entries of 100, 200 and 300 bytes give 600; after the first two are written
			// this is 300 / 600 = 0.5.
			return (float)m_installedSize / (float)m_installSize;
		}
	}

	/// <summary>
	/// パックを渡す. size が 0 なら offset から最後まで. 形が壊れていれば false
	/// </summary>
	public bool SetData(byte[] data, int offset, int size)
	{
		Release();
		if (data == null) {
			m_error = true;
			return false;
		}
		if (size <= 0) {
			size = data.Length - offset;
		}
		try {
			using (MemoryStream ms = new MemoryStream(data, offset, size))
			using (BinaryReader br = new BinaryReader(ms)) {
				int count = br.ReadInt32();
				if (count < 0) {
					throw new InvalidDataException("count");
				}
				for (int i = 0; i < count; i++) {
					Entry e = new Entry();
					int name_len = br.ReadInt32();
					e.name = Encoding.UTF8.GetString(br.ReadBytes(name_len));
					e.size = br.ReadInt32();
					// Offsets are stored relative to data, not the sub-stream, because InstallOne
					// copies straight from m_data.
					e.offset = offset + (int)ms.Position;
					// Rejects an empty name, a negative size or data running past the slice, e.g.
					// size 12 with 10 bytes left; a truncated header throws from the reader into
					// the catch.
					if (e.name.Length == 0 || e.size < 0 || ms.Position + e.size > ms.Length) {
						throw new InvalidDataException("entry " + i);
					}
					ms.Position += e.size;
					m_entries.Add(e);
					m_installSize += (uint)e.size;
				}
			}
		} catch (Exception e) {
			DebugUtil.LogError("PackInstaller.SetData: " + e.Message);
			Release();
			m_error = true;
			return false;
		}
		// The array is kept only once the whole table has parsed, so after a failure m_data is
		// null and Start stays idle.
		m_data = data;
		return true;
	}

	public void Release()
	{
		m_data = null;
		m_entries.Clear();
		m_state = STATE.IDLE;
		m_index = 0;
		m_installSize = 0;
		m_installedSize = 0;
		m_error = false;
	}

	public bool IsBusy()
	{
		return m_state != STATE.IDLE;
	}

	public bool IsError()
	{
		return m_error;
	}

	public uint GetInstallSize()
	{
		return m_installSize;
	}

	public uint GetInstalledSize()
	{
		return m_installedSize;
	}

	public void StartDelete()
	{
		Start(STATE.DELETE);
	}

	public void StartInstall()
	{
		Start(STATE.INSTALL);
	}

	public void StartDeleteAndInstall()
	{
		Start(STATE.DELETE_AND_INSTALL);
	}

	private void Start(STATE state)
	{
		m_index = 0;
		m_installedSize = 0;
		m_state = (m_data == null || m_error) ? STATE.IDLE : state;
	}

	public void UpdateDelete()
	{
		if (m_state != STATE.DELETE) {
			return;
		}
		if (m_index >= m_entries.Count) {
			m_state = STATE.IDLE;
			return;
		}
		if (!FileUtil.Delete(m_entries[m_index].name)) {
			Fail();
			return;
		}
		m_index++;
	}

	public void UpdateInstall()
	{
		if (m_state != STATE.INSTALL) {
			return;
		}
		InstallOne();
	}

	/// <summary>
	/// ファイル毎に古いものを消してから書く
	/// </summary>
	public void UpdateDeleteAndInstall()
	{
		if (m_state != STATE.DELETE_AND_INSTALL) {
			return;
		}
		// Deletes the entry at m_index, then InstallOne rewrites that same entry in this call.
		if (m_index < m_entries.Count && !FileUtil.Delete(m_entries[m_index].name)) {
			Fail();
			return;
		}
		InstallOne();
	}

	private void InstallOne()
	{
		if (m_index >= m_entries.Count) {
			m_state = STATE.IDLE;
			return;
		}
		Entry e = m_entries[m_index];
		byte[] file = new byte[e.size];
		Buffer.BlockCopy(m_data, e.offset, file, 0, e.size);
		if (FileUtil.Save(e.name, file, true) != 0) {
			Fail();
			return;
		}
		m_installedSize += (uint)e.size;
		m_index++;
		if (m_index >= m_entries.Count) {
			m_state = STATE.IDLE;
		}
	}

	private void Fail()
	{
		m_error = true;
		m_state = STATE.IDLE;
	}
}
