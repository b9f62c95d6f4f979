/*
 * Reads a binary table that maps a chara id and fashion id to a Live2D model name and three
 * texture file names. Init starts an asynchronous load of the table asset. Update must then run
 * each frame until the load is done, when it calls AfterInit to parse the bytes into a RootHeader
 * and one Entry per record and to release the asset. GetEntry and GetEntriesInCategory see entries
 * only after that, and Term clears everything.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class L2dModelResInfo
{
	/************************************************************
	 * members
	 ************************************************************/
	private bool m_loading = false;
	public RootHeader m_rootHeader = new RootHeader();
	/// <summary>
	/// Keys are fresh int[] arrays, which compare by reference, so an indexer lookup with a new
	/// array never hits and two records with the same ids both stay; the lookups below scan every
	/// pair instead.
	/// </summary>
	public Dictionary<int[], Entry> m_entries = new Dictionary<int[], Entry>();
	private int m_handle = -1;

	/************************************************************
	 * Public Interface
	 ************************************************************/
	public void Init()
	{
		m_loading = true;
		ResourceManager resManager = ScenarioCore.GetInstance().Backstage.ResManager;
		if(m_handle != -1) {
			resManager.Unload(m_handle);
		}
		// -1 in m_handle means no asset is held; a held handle is unloaded first so a repeated
		// Init does not leave the previous load behind.
		m_handle = resManager.Load("Live2d/Models/model_res_info.bin", true);
	}

	public void AfterInit()
	{
		ResourceManager resManager = ScenarioCore.GetInstance().Backstage.ResManager;
		TextAsset textAsset = (TextAsset)resManager.GetObject(m_handle);
		MemoryStream stream = new MemoryStream(textAsset.bytes);
		int size = (int)stream.Length;
		BinaryReader reader = new BinaryReader(stream);
		byte[] bytes = reader.ReadBytes(size);
		int ofs = 0;
		// Load returns the offset just past the header, or -1 on a bad signature, in which case no
		// entries are read and the map keeps whatever it held.
		ofs = m_rootHeader.Load(bytes, ofs);
		if(ofs >= 0) {
			// Records start at the offset stored in the header; each one is 24 bytes (two ids and
			// four string offsets), so Entry.Load returns the start of the next.
			ofs = m_rootHeader.ofsEntries;
			for(int i = 0; i < m_rootHeader.numEntries; i ++) {
				Entry entry = new Entry();
				ofs = entry.Load(bytes, ofs);
				m_entries[new int[] {entry.charaId, entry.fashionId}] = entry;
			}
		}
		reader.Close();
		stream.Close();
		stream.Dispose();
		resManager.Unload(m_handle);
		m_handle = -1;
	}

	public void Term()
	{
		ResourceManager resManager = ScenarioCore.GetInstance().Backstage.ResManager;
		if(m_handle != -1) {
			resManager.Unload(m_handle);
			m_handle = -1;
		}

		m_rootHeader.Term();
		m_rootHeader = null;
		foreach(var entryPair in m_entries) {
			entryPair.Value.Term();
		}
		m_entries.Clear();
		m_entries = null;
	}

	public void Update()
	{
		if(m_loading) {
			ResourceManager resManager = ScenarioCore.GetInstance().Backstage.ResManager;
			if(resManager.IsDone(m_handle)) {
				m_loading = false;
				AfterInit();
			}
		}
	}

	public bool IsLoading()
	{
		return m_loading;
	}

	public Entry GetEntry(int charaId, int fashionId)
	{
		foreach(var entryPair in m_entries) {
			int[] keys = entryPair.Key;
			if(keys[0] == charaId && keys[1] == fashionId) {
				return entryPair.Value;
			}
		}
		return null;
	}

	public Entry[] GetEntriesInCategory(int charaId, L2dDefinition.FashionCategory category)
	{
		List<Entry> list = new List<Entry>();
		uint mask = 0xff;
		// Each category selects one byte of fashionId: category 1 gives mask 0xff00, so fashionId
		// 0x0300 matches while 0x0003 does not.
		mask <<= (8 * (int)category);
		foreach(var entryPair in m_entries) {
			int[] keys = entryPair.Key;
			if(keys[0] == charaId && ((uint)entryPair.Value.fashionId & mask) != 0)
				list.Add(entryPair.Value);
		}
		return list.ToArray();
	}

	/************************************************************
	 * Class Definition
	 ************************************************************/
	public class RootHeader
	{
		private const int SIGNATURE_SIZE = 4;
		public char[] signature = new char[SIGNATURE_SIZE];
		public int numEntries;
		public int ofsEntries;

		public RootHeader()
		{
		}

		public int Load(byte[] bytes, int ofs)
		{
			for(int i = 0; i < RootHeader.SIGNATURE_SIZE; i ++)
				signature[i] = (char)bytes[i];
			ofs += RootHeader.SIGNATURE_SIZE;
			// The first four bytes of the array must be the characters M, D, L, I.
			if(	signature[0] != 'M'
			||	signature[1] != 'D'
			||	signature[2] != 'L'
			||	signature[3] != 'I') {
				DebugUtil.LogError("Invalid signature: " + new string(signature));
				return -1;
			}
			numEntries = System.BitConverter.ToInt32(bytes, ofs);
			ofs += sizeof(int);
			ofsEntries = System.BitConverter.ToInt32(bytes, ofs);
			ofs += sizeof(int);
			return ofs;
		}

		public void Term()
		{
			numEntries = 0;
			ofsEntries = 0;
		}
	}

	public class Entry
	{
		public int charaId;
		public int fashionId;
		public string modelName;
		public string[] texFiles = new string[3];

		public Entry()
		{
		}

		public int Load(byte[] bytes, int ofs)
		{
			charaId = System.BitConverter.ToInt32(bytes, ofs);
			ofs += sizeof(int);
			fashionId = System.BitConverter.ToInt32(bytes, ofs);
			ofs += sizeof(int);
			// The record holds only 4-byte offsets for the four strings; the characters themselves
			// sit elsewhere in the buffer.
			modelName = BuildString(bytes, ref ofs);
			for(int i = 0; i < 3; i ++)
			{
				texFiles[i] = BuildString(bytes, ref ofs);
			}
			return ofs;
		}

		public void Term()
		{
			charaId = 0;
			modelName = string.Empty;
			for(int i = 0; i < 3; i ++)
			{
				texFiles[i] = string.Empty;
			}
		}
		
		private string BuildString(byte[] bytes, ref int ofs)
		{
			// Reads an absolute offset and collects bytes from there up to a zero byte, one char
			// per byte, so bytes "abc\0" yield "abc" while the record offset advances by just 4.
			int strOfs = System.BitConverter.ToInt32(bytes, ofs);
			ofs += sizeof(int);
			int strLen = 0;
			while(bytes[strOfs + strLen] != '\0')
				strLen ++;
			char[] strBase = new char[strLen];
			for(int j = 0; j < strLen; j ++)
				strBase[j] = (char)bytes[strOfs + j];
			return new string(strBase);

		}
	}
}
