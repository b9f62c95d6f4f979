/*
 * Loads one character's odds table from a binary resource and parses it into a header (Root) and
 * one record (Entry). Load builds the path from the character id and starts a request on the
 * scenario resource manager. Update must then be called every frame. When the manager reports the
 * handle done, Update runs AfterLoad, which copies the bytes and parses them. Root.Load checks the
 * signature and version, and Entry.Load reads the fixed-size byte groups that follow. Term
 * releases any outstanding request and nulls both objects, so Data and Item return null
 * afterwards.
 */
using System.IO;
using System;
using UnityEngine;

public class SkinshipOdds
{
	/// <summary>
	/// The int stored after the signature must equal this, or Root.Load fails.
	/// </summary>
	private const int VERSION = 1;

	/// <summary>
	/// Set by Load and cleared by Update once the request completes; IsLoading reports it.
	/// </summary>
	private bool m_loading;

	private Root m_root = new Root();
	private Entry m_entry = new Entry();

	/// <summary>
	/// Resource handle of the outstanding request, or -1 when none; AfterLoad and Term both reset
	/// it after unloading.
	/// </summary>
	private int m_handle = -1;

	public class Root
	{
		private const int SIGNATURE_SIZE = 4;

		public char[] signature = new char[4];

		public Root()
		{
		}

		/// <summary>
		/// Returns the offset just past the header, or -1 on a bad signature or version. Starting
		/// from ofs 0 it reads four signature bytes and a 4-byte int, returning 8. The signature is
		/// copied from the first four bytes of the array.
		/// </summary>
		public int Load(byte[] bytes, int ofs)
		{
			int i;
			for (i = 0; i < SIGNATURE_SIZE; ++i)
			{
				signature[i] = (char)bytes[i];
			}
			ofs += SIGNATURE_SIZE;
			if ((signature[0] != 'S') ||
			    (signature[1] != 'S') ||
			    (signature[2] != 'O') ||
			    (signature[3] != 'D'))
			{
				DebugUtil.LogError("Invalid signature: " + new string(signature));
				return -1;
			}
			// BitConverter reads the int in the machine's native byte order.
			int value = BitConverter.ToInt32(bytes, ofs);
			ofs += sizeof(int);
			if (value != VERSION)
			{
				DebugUtil.LogError(string.Format("Data version({0}) not match Runtime version({1})", value, VERSION));
				return -1;
			}
			return ofs;
		}

		public void Term()
		{
		}
	}

	public class Entry
	{
		public int[] appearHead = new int[4];
		public int[] appearEye = new int[4];
		public int[] appearMouth = new int[4];
		public int[] appearBody = new int[4];
		public int[] appearArm = new int[4];

		public int[][] successHead = new int[4][];
		public int[][] successEye = new int[4][];
		public int[][] successMouth = new int[4][];
		public int[][] successBody = new int[4][];
		public int[][] successArm = new int[4][];

		public Entry()
		{
		}

		/// <summary>
		/// Reads five appear groups of 4 bytes (20 bytes), then five success groups of 4 rows by 3
		/// (60 bytes), in head, eye, mouth, body, arm order. It returns ofs + 80. Each byte becomes
		/// an int in 0..255, and input shorter than 80 bytes past ofs throws
		/// IndexOutOfRangeException.
		/// </summary>
		public int Load(byte[] bytes, int ofs)
		{
			for (int i = 0; i < 4; ++i)
			{
				appearHead[i] = bytes[ofs];
				ofs += sizeof(byte);
			}
			for (int i = 0; i < 4; ++i)
			{
				appearEye[i] = bytes[ofs];
				ofs += sizeof(byte);
			}
			for (int i = 0; i < 4; ++i)
			{
				appearMouth[i] = bytes[ofs];
				ofs += sizeof(byte);
			}
			for (int i = 0; i < 4; ++i)
			{
				appearBody[i] = bytes[ofs];
				ofs += sizeof(byte);
			}
			for (int i = 0; i < 4; ++i)
			{
				appearArm[i] = bytes[ofs];
				ofs += sizeof(byte);
			}
			for (int i = 0; i < 4; ++i)
			{
				// Rows are allocated anew on every Load, replacing any earlier rows.
				successHead[i] = new int[3];
				for (int j = 0; j < 3; ++j)
				{
					successHead[i][j] = bytes[ofs];
					ofs += sizeof(byte);
				}
			}
			for (int i = 0; i < 4; ++i)
			{
				successEye[i] = new int[3];
				for (int j = 0; j < 3; ++j)
				{
					successEye[i][j] = bytes[ofs];
					ofs += sizeof(byte);
				}
			}
			for (int i = 0; i < 4; ++i)
			{
				successMouth[i] = new int[3];
				for (int j = 0; j < 3; ++j)
				{
					successMouth[i][j] = bytes[ofs];
					ofs += sizeof(byte);
				}
			}
			for (int i = 0; i < 4; ++i)
			{
				successBody[i] = new int[3];
				for (int j = 0; j < 3; ++j)
				{
					successBody[i][j] = bytes[ofs];
					ofs += sizeof(byte);
				}
			}
			for (int i = 0; i < 4; ++i)
			{
				successArm[i] = new int[3];
				for (int j = 0; j < 3; ++j)
				{
					successArm[i][j] = bytes[ofs];
					ofs += sizeof(byte);
				}
			}
			return ofs;
		}

		public void Term()
		{
		}
	}

	public Root Data
	{
		get
		{
			return m_root;
		}
	}

	public Entry Item
	{
		get
		{
			return m_entry;
		}
	}

	public void Load(int charaId)
	{
		m_loading = true;
		// {0:d2} pads to at least two digits, so charaId 7 gives skinship_odds_07.bin and 123
		// gives skinship_odds_123.bin.
		string path = string.Format("Scenario/Skinship/skinship_odds_{0:d2}.bin", charaId);
		ResourceManager resMan = ScenarioCore.GetInstance().Backstage.ResManager;
		m_handle = resMan.Load(path, true);
	}

	private void AfterLoad()
	{
		ResourceManager resMan = ScenarioCore.GetInstance().Backstage.ResManager;
		TextAsset asset = (TextAsset)resMan.GetObject(m_handle);
		MemoryStream stream = new MemoryStream(asset.bytes);
		int size = (int)stream.Length;
		BinaryReader reader = new BinaryReader(stream);
		byte[] bytes = reader.ReadBytes(size);
		int ofs = 0;
		ofs = m_root.Load(bytes, ofs);
		// The entry is parsed only after a valid header; on -1, Item keeps whatever values it held
		// before.
		if (ofs >= 0)
		{
			ofs = m_entry.Load(bytes, ofs);
		}
		reader.Close();
		stream.Close();
		stream.Dispose();
		// The resource is released whether or not parsing succeeded.
		resMan.Unload(m_handle);
		m_handle = -1;
	}

	public void Term()
	{
		ResourceManager resMan = ScenarioCore.GetInstance().Backstage.ResManager;

		// Term during a load releases the pending request instead of leaving it held.
		if (m_handle != -1)
		{
			resMan.Unload(m_handle);
			m_handle = -1;
		}
		m_root.Term();
		m_root = null;
		m_entry.Term();
		m_entry = null;
	}

	public void Update()
	{
		if (m_loading == true)
		{
			ResourceManager resMan = ScenarioCore.GetInstance().Backstage.ResManager;
			if (resMan.IsDone(m_handle) == true)
			{
				// Cleared before AfterLoad so the parse runs once per Load.
				m_loading = false;
				AfterLoad();
			}
		}
	}

	public bool IsLoading()
	{
		return m_loading;
	}
}
