/*
 * Loads a character's skinship reaction table from a binary resource and exposes it as arrays of
 * reaction entries grouped by mode. Load starts an asynchronous resource request, and Update must
 * then be called every frame. Once the resource manager reports the handle done, Update parses the
 * bytes through Root, which reads a fixed header and hands off to the three mode readers. Each
 * mode reader builds its Entry arrays from absolute offsets in the file. The handle is released
 * right after parsing, and Term releases any handle still held and drops the parsed data.
 */
using System;
using System.IO;
using UnityEngine;

public class SkinshipReaction
{
	// データのバージョン番号
	private const int VERSION = 3;

	/// <summary>
	/// Load sets this and Update clears it just before parsing, so IsLoading turns false on the
	/// same frame the data becomes readable.
	/// </summary>
	private bool m_loading;
	private Root m_root = new Root ();
	/// <summary>
	/// -1 means no resource is held; Term uses it to know whether an Unload is still owed.
	/// </summary>
	private int m_handle = -1;

// コンストラクタ //
public SkinshipReaction ()
{
}

// プロパティ //
public Root Data {
	get { return m_root; }
}


// 公開API
public void Load (int charaId)
{
	m_loading = true;

	// The id is zero-padded to two digits, so charaId 3 requests skinship_reaction_03.bin.
	string path = string.Format ("Scenario/Skinship/skinship_reaction_{0:d2}.bin", charaId);
	ResourceManager rscMng = ScenarioCore.GetInstance ().Backstage.ResManager;
	m_handle = rscMng.Load (path, true);
}

// ロード後の処理
private void AfterLoad ()
{
	ResourceManager mng = ScenarioCore.GetInstance ().Backstage.ResManager;

	// The resource arrives as a TextAsset whose raw bytes are the binary table.
	TextAsset taBin = (TextAsset)mng.GetObject (m_handle);

	MemoryStream ms = new MemoryStream (taBin.bytes);
	int len = (int)ms.Length;
	BinaryReader br = new BinaryReader (ms);

	// The whole buffer is read in one call; the stream serves only to copy out the bytes.
	byte[] data = br.ReadBytes (len);
	int ofs = 0;

	// Parsing starts at offset 0, because section positions inside the file are absolute and the
	// buffer must be passed unshifted.
	ofs = m_root.Load (data, ofs);

	br.Close ();
	ms.Close ();
	ms.Dispose ();

	// The raw resource is not needed once parsed, because each Entry holds its own strings and
	// numbers.
	mng.Unload (m_handle);
	m_handle = -1;
}


// データ破棄
public void Term ()
{
	ResourceManager mng = ScenarioCore.GetInstance ().Backstage.ResManager;
	if (m_handle != -1) {
		mng.Unload (m_handle);
		m_handle = -1;
	}

	// After this Data returns null, so nothing that reads Data may run after Term.
	m_root.Term ();
	m_root = null;
}

// アップデート
public void Update ()
{
	if (m_loading) {
		ResourceManager rscMng = ScenarioCore.GetInstance ().Backstage.ResManager;
		// Polled every frame; AfterLoad runs once per Load because the flag is cleared first.
		if (rscMng.IsDone (m_handle)) {
			m_loading = false;
			AfterLoad ();
		}
	}
}

// リソースのロード中か？
public bool IsLoading ()
{
	return m_loading;
}

// 読み込んだ格納されているエントリを全て取得する
public Entry[] GetAllEntries ()
{
	// Sums all fourteen arrays so the result is filled with no resizing; loading must be finished,
	// since the mode arrays stay null until then.
	int numEntries = 	Data.normalMode.success.Length +
						Data.normalMode.fail.Length +
						Data.normalMode.next.Length +
						Data.reachMode.success.Length +
						Data.reachMode.fail.Length +
						Data.reachMode.next.Length +
						Data.heavenMode.holdHead.Length +
						Data.heavenMode.holdMouth.Length +
						Data.heavenMode.holdBody.Length +
						Data.heavenMode.holdArm.Length +
						Data.heavenMode.releaseHead.Length +
						Data.heavenMode.releaseMouth.Length +
						Data.heavenMode.releaseBody.Length +
						Data.heavenMode.releaseArm.Length;
	Entry[] entries = new Entry[numEntries];

	// Entries are copied in a fixed order: normal success, fail and next, then the same three for
	// reach, then heaven's four hold arrays and four release arrays.
	int idx = 0;

	foreach (Entry entry in Data.normalMode.success) {
		entries [idx++] = entry;
	}
	foreach (Entry entry in Data.normalMode.fail) {
		entries [idx++] = entry;
	}
	foreach (Entry entry in Data.normalMode.next) {
		entries [idx++] = entry;
	}
	foreach (Entry entry in Data.reachMode.success) {
		entries [idx++] = entry;
	}
	foreach (Entry entry in Data.reachMode.fail) {
		entries [idx++] = entry;
	}
	foreach (Entry entry in Data.reachMode.next) {
		entries [idx++] = entry;
	}
	foreach (Entry entry in Data.heavenMode.holdHead) {
		entries [idx++] = entry;
	}
	foreach (Entry entry in Data.heavenMode.holdMouth) {
		entries [idx++] = entry;
	}
	foreach (Entry entry in Data.heavenMode.holdBody) {
		entries [idx++] = entry;
	}
	foreach (Entry entry in Data.heavenMode.holdArm) {
		entries [idx++] = entry;
	}
	foreach (Entry entry in Data.heavenMode.releaseHead) {
		entries [idx++] = entry;
	}
	foreach (Entry entry in Data.heavenMode.releaseMouth) {
		entries [idx++] = entry;
	}
	foreach (Entry entry in Data.heavenMode.releaseBody) {
		entries [idx++] = entry;
	}
	foreach (Entry entry in Data.heavenMode.releaseArm) {
		entries [idx++] = entry;
	}
	return entries;
}
	
// -------------------------------------
// バイナリデータを読み込んで格納しちゃうクラス
// -------------------------------------
public class Root
{
	// シグネチャ文字列のサイズ
	private const int SIGNATURE_SIZE = 4;
	/// <summary>
	/// Filled from the first four bytes of the file, each byte widened to a char.
	/// </summary>
	public char[] signature = new char[SIGNATURE_SIZE];

	public NormalMode normalMode = new NormalMode ();
	public ReachMode reachMode = new ReachMode ();
	public HeavenMode heavenMode = new HeavenMode ();

	/// <summary>
	/// Layout: a 4-byte signature, a 4-byte version and 12 skipped bytes, then 24 bytes for normal,
	/// 24 for reach and 64 for heaven, so a valid file returns 132. -1 means the signature or
	/// version was rejected.
	/// </summary>
	public int Load (byte[] bytes, int ofs)
	{
		// シグネチャ確認
		for (int idx = 0; idx < 4; idx++) {
			signature [idx] = (char)bytes [idx];
		}
		ofs += 4;
		if (signature [0] != 'S' || signature [1] != 'S' || signature [2] != 'R' || signature [3] != 'E') {
			DebugUtil.LogError ("Invalid signature: " + new string (signature));
			return -1;
		}

		// 格納しているデータのバージョンが違ったら弾く
		int data_ver = BitConverter.ToInt32 (bytes, ofs);
		ofs += 4;
		if (data_ver != VERSION) {
			DebugUtil.LogError (string.Format ("Data version({0}) not match Runtime version({1})", data_ver, VERSION));
			return -1;
		}

		// Three 4-byte fields are skipped unread.
		ofs += 4;
		ofs += 4;
		ofs += 4;

		ofs = normalMode.Load (bytes, ofs);
		// ReachMode inherits NormalMode unchanged, so its header has the same six-integer layout.
		ofs = reachMode.Load (bytes, ofs);
		ofs = heavenMode.Load (bytes, ofs);

		return ofs;
	}

	public void Term ()
	{
	}
}

// -------------------------------------
// 各mode共通処理
// -------------------------------------
public class ModeBase
{
	/// <summary>
	/// Reads num consecutive entries starting at the absolute offset ofs, and a num of 0 yields an
	/// empty array. The advanced offset is not returned, so each array's position comes only from
	/// its header.
	/// </summary>
	protected Entry[] LoadEntry (byte[] bytes, int num, int ofs)
	{
		Entry[] entries = new Entry[num];
		for (int idx = 0; idx < num; idx++) {
			Entry entry = new Entry ();
			ofs = entry.Load (bytes, ofs);
			entries [idx] = entry;
		}
		return entries;
	}
}

// -------------------------------------
// normalMode
// -------------------------------------
public class NormalMode : ModeBase
{
	public Entry[] success, fail, next;

	/// <summary>
	/// The header holds three counts followed by three absolute offsets. The returned offset only
	/// moves past those 24 bytes, not past the entries themselves.
	/// </summary>
	public int Load (byte[] bytes, int ofs)
	{
		int success_num = BitConverter.ToInt32 (bytes, ofs);
		ofs += 4;
		int fail_num = BitConverter.ToInt32 (bytes, ofs);
		ofs += 4;
		int next_num = BitConverter.ToInt32 (bytes, ofs);
		ofs += 4;
		int success_ofs = BitConverter.ToInt32 (bytes, ofs);
		ofs += 4;
		int fail_ofs = BitConverter.ToInt32 (bytes, ofs);
		ofs += 4;
		int next_ofs = BitConverter.ToInt32 (bytes, ofs);
		ofs += 4;

		success = LoadEntry (bytes, success_num, success_ofs);
		fail = LoadEntry (bytes, fail_num, fail_ofs);
		next = LoadEntry (bytes, next_num, next_ofs);

		return ofs;
	}

	public void Term ()
	{
	}
}

// -------------------------------------
// reachMode
// -------------------------------------
public class ReachMode : NormalMode
{
}

// -------------------------------------
// heavenMode
// -------------------------------------
public class HeavenMode : ModeBase
{
	/// <summary>
	/// These are filled in declaration order, which matches the order of counts and offsets in the
	/// file.
	/// </summary>
	public Entry[] holdHead, holdMouth, holdBody, holdArm;
	public Entry[] releaseHead, releaseMouth, releaseBody, releaseArm;

	/// <summary>
	/// Reads sixteen integers, eight counts and then eight absolute offsets in the same order, 64
	/// bytes in all.
	/// </summary>
	public int  Load (byte[] bytes, int ofs)
	{
		int holdHead_num = BitConverter.ToInt32 (bytes, ofs);
		ofs += 4;
		int holdMouth_num = BitConverter.ToInt32 (bytes, ofs);
		ofs += 4;
		int holdBody_num = BitConverter.ToInt32 (bytes, ofs);
		ofs += 4;
		int holdArm_num = BitConverter.ToInt32 (bytes, ofs);
		ofs += 4;
		int releaseHead_num = BitConverter.ToInt32 (bytes, ofs);
		ofs += 4;
		int releaseMouth_num = BitConverter.ToInt32 (bytes, ofs);
		ofs += 4;
		int releaseBody_num = BitConverter.ToInt32 (bytes, ofs);
		ofs += 4;
		int releaseArm_num = BitConverter.ToInt32 (bytes, ofs);
		ofs += 4;
		int holdHead_ofs = BitConverter.ToInt32 (bytes, ofs);
		ofs += 4;
		int holdMouth_ofs = BitConverter.ToInt32 (bytes, ofs);
		ofs += 4;
		int holdBody_ofs = BitConverter.ToInt32 (bytes, ofs);
		ofs += 4;
		int holdArm_ofs = BitConverter.ToInt32 (bytes, ofs);
		ofs += 4;
		int releaseHead_ofs = BitConverter.ToInt32 (bytes, ofs);
		ofs += 4;
		int releaseMouth_ofs = BitConverter.ToInt32 (bytes, ofs);
		ofs += 4;
		int releaseBody_ofs = BitConverter.ToInt32 (bytes, ofs);
		ofs += 4;
		int releaseArm_ofs = BitConverter.ToInt32 (bytes, ofs);
		ofs += 4;

		holdHead = LoadEntry (bytes, holdHead_num, holdHead_ofs);
		holdMouth = LoadEntry (bytes, holdMouth_num, holdMouth_ofs);
		holdBody = LoadEntry (bytes, holdBody_num, holdBody_ofs);
		holdArm = LoadEntry (bytes, holdArm_num, holdArm_ofs);
		releaseHead = LoadEntry (bytes, releaseHead_num, releaseHead_ofs);
		releaseMouth = LoadEntry (bytes, releaseMouth_num, releaseMouth_ofs);
		releaseBody = LoadEntry (bytes, releaseBody_num, releaseBody_ofs);
		releaseArm = LoadEntry (bytes, releaseArm_num, releaseArm_ofs);

		return ofs;
	}

	public void Term ()
	{
	}
}

public class Entry
{
	public string eye, mouth;
	public float cheek, eyeopen;
	public short motion;
	public string word, sound;

	/// <summary>
	/// Reads a fixed 20-byte record: eye and mouth take one byte each, motion 2 bytes, cheek and
	/// eyeopen 4 bytes each, then two 4-byte string offsets. An entry at offset 100 returns 120.
	/// </summary>
	public int Load (byte[] bytes, int ofs)
	{
		// Each expression is a single byte turned into a one-character string.
		eye = new string ((char)bytes [ofs], 1);
		++ofs;
		mouth = new string ((char)bytes [ofs], 1);
		++ofs;
		motion = BitConverter.ToInt16 (bytes, ofs);
		ofs += 2;

		cheek = BitConverter.ToSingle (bytes, ofs);
		ofs += 4;
		eyeopen = BitConverter.ToSingle (bytes, ofs);
		ofs += 4;

		word = BuildString (bytes, ref ofs);
		sound = BuildString (bytes, ref ofs);

		return ofs;
	}

	public void Term ()
	{
	}

	/// <summary>
	/// Reads a 4-byte absolute offset and advances ofs past it. It then scans from that offset to
	/// the first zero byte and decodes the bytes before it as UTF-8, so a zero byte right at the
	/// offset gives an empty string.
	/// </summary>
	private string BuildString (byte[] bytes, ref int ofs)
	{
		int strOfs = BitConverter.ToInt32 (bytes, ofs);
		ofs += 4;

		int strLen = 0;
		while (true) {
			if (bytes [strOfs + strLen] == 0) {
				break;
			}
			++strLen;
		}

		byte[] utf8 = new byte[strLen];
		for (int idx = 0; idx < strLen; idx++) {
			utf8 [idx] = bytes [strOfs + idx];
		}
		return System.Text.Encoding.UTF8.GetString (utf8);
	}
}
}
