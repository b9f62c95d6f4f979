/*
 * Loads a scenario text table from a binary TextAsset into Entry records. Each entry carries a
 * text id, a speaker name and character id, a hide flag, the message and a sound label. It follows
 * the same asynchronous pattern as the program resource: Load requests the asset, and Update polls
 * until the request is done, then AfterLoad parses the bytes, releases the asset and sets the
 * valid flag. GetEntry then finds an entry by text id with a binary search over m_entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class ScenarioTextResource
{
   public RootHeader            m_rootHeader = new RootHeader();
   public List<Entry>           m_entries    = new List<Entry>();

   private bool m_loading = false;
   private bool m_valid   = false;
   private int  m_handle  = -1;

   public ScenarioTextResource()
   {
   }

	public void Update()
	{
      if (m_loading)
      {
         ResourceManager resManager = ScenarioCore.GetInstance().Backstage.ResManager;
         if (resManager.IsDone(m_handle))
         {
            m_loading = false;

            AfterLoad();
         }
      }
	}

   public bool Load(string resPath)
   {
      m_loading = true;
      ResourceManager resManager = ScenarioCore.GetInstance().Backstage.ResManager;

      // 読み込み済みであれば破棄する
      if (m_handle != -1)
      {
         resManager.Unload(m_handle);
      }

      int handle = resManager.Load(resPath, true);
      if (handle != 0)
      {
         m_handle = handle;
      }
      else
      {
         return false;
      }

      return true;
   }

   // 読み込み完了後処理
	private void AfterLoad()
	{
      ResourceManager resManager = ScenarioCore.GetInstance().Backstage.ResManager;
      TextAsset textAsset = (TextAsset)resManager.GetObject(m_handle);

      // エラーチェック
      if (textAsset == null)
      {
         // A null object leaves the resource invalid, and unlike the program resource, no error is
         // logged.
         m_valid = false;
         return;
      }
      byte[] bytes;
      using (var stream = new MemoryStream(textAsset.bytes))
      {
         int length = (int)stream.Length;
         {
            using (var reader = new BinaryReader(stream))
            {
               // 一気に取る
               bytes = reader.ReadBytes(length);
            }
         }
      }
      // 内容構築
      {
         // The 16-byte header gives the entry count and the start of the entry table, and reading
         // jumps to that offset.
         int ofs = 0;

         // RootHeader 
         ofs = m_rootHeader.Load(bytes, ofs);

         // エントリ
         ofs = m_rootHeader.ofsEntries;
         m_entries.Clear();
         // Entries are kept in file order. GetEntry's binary search gives correct results only if
         // the file stores them sorted by ascending textId.
         for (int i = 0; i < m_rootHeader.numEntries; i++)
         {
            Entry entry = new Entry();
            ofs = entry.Load(bytes, ofs);
            m_entries.Add(entry);
         }

         // 開放
         resManager.Unload( m_handle );
         m_handle = -1;

         // 終了
         m_valid = true;
      }
	}

	public bool IsLoaded()
	{
      return (!m_loading);
	}

	public bool IsValid()
	{
      return m_valid;
	}

	public void Unload()
	{
      ResourceManager resManager = ScenarioCore.GetInstance().Backstage.ResManager;
      if (m_handle != -1){
         resManager.Unload( m_handle );
         m_handle = -1;
      }
      m_entries.Clear();
	}

   /// <summary>
   /// Returns null when no entry has the id. Example: with ids 10, 20 and 30 stored, GetEntry(20)
   /// builds a probe with textId 20, BinarySearch returns 1 and the second entry comes back.
   /// GetEntry(25) gets a negative index and yields null.
   /// </summary>
   public Entry GetEntry(int textId)
   {
      Entry entry = null;
      {
         Entry find = new Entry();
         find.textId = textId;

         // バイナリサーチ
         int index = m_entries.BinarySearch(find);
         if (index >= 0)
         {
            entry = m_entries[index];
         }
      }
      return entry;
   }






   public class RootHeader
   {
      private const int SIGNATURE_SIZE = 4;

      private const int VERSION        = 1;

      public char[] signature = new char[SIGNATURE_SIZE];
      public int    version;
      public int    textresId;
      public int    numEntries;
      public int    ofsEntries;

      public RootHeader()
      {
      }
      public int Load(byte[] bytes, int ofs)
      {
         // シグネチャのchar[4]への変換
         for (int i = 0; i < SIGNATURE_SIZE; i++)
         {
            signature[i] = (char)bytes[i];
         }
         ofs += 4;

         // バージョン
         this.version = System.BitConverter.ToInt32(bytes, ofs);
         ofs += 4;
         // A mismatched version is only logged, and numEntries and ofsEntries keep their previous
         // values.
         if (this.version != VERSION)
         {
            DebugUtil.LogError( string.Format("Data version({0}) not match Runtime version({1})", this.version, VERSION) );
            return ofs;
         }

         this.numEntries = System.BitConverter.ToInt32(bytes, ofs);
         ofs += 4;
         this.ofsEntries = System.BitConverter.ToInt32(bytes, ofs);
         ofs += 4;

         return ofs;
      }
   }

   public class Entry : IComparable<Entry>
   {
      public int    textId;
      public string name_str;
      public int    name_chrid;
      public bool   name_hide;
      public string message;
      public string soundLabel;

      public Entry()
      {
      }

      /// <summary>
      /// Each entry record takes 36 bytes in the table: textId, an 8-byte string reference for the
      /// name, name_chrid, a hide word, then string references for the message and the sound label.
      /// Only a hide word of exactly 1 sets name_hide.
      /// </summary>
      public int Load(byte[] bytes, int ofs)
      {
         this.textId = System.BitConverter.ToInt32(bytes, ofs);
         ofs += 4;

         this.name_str = BuildString(bytes, ref ofs);

         this.name_chrid = System.BitConverter.ToInt32(bytes, ofs);
         ofs += 4;

         this.name_hide = (System.BitConverter.ToInt32(bytes, ofs) == 0x1) ? true : false;
         ofs += 4;

         this.message = BuildString(bytes, ref ofs);
         this.soundLabel = BuildString(bytes, ref ofs);
         
         return ofs;
      }
      /// <summary>
      /// A string reference is a byte length plus an absolute offset into the whole array, and the
      /// text is decoded as UTF-8 from that offset. ofs moves past only the 8-byte reference, so
      /// string data can sit anywhere in the file. A length of 0 gives an empty string.
      /// </summary>
      private string BuildString(byte[] bytes, ref int ofs)
      {
         string ret = string.Empty;

         // 長さ取得
         int strLength = System.BitConverter.ToInt32(bytes, ofs);
         ofs += 4;

         // オフセット取得
         int strOfs = System.BitConverter.ToInt32(bytes, ofs);
         ofs += 4;

         byte[] strBuffer = new byte[strLength];
         for (int charIndex = 0; charIndex < strLength; charIndex++)
         {
            strBuffer[charIndex] = bytes[strOfs + charIndex];
         }

         ret = Encoding.UTF8.GetString(strBuffer);

         return ret;
      }

      /// <summary>
      /// Orders entries by textId alone, which is what List.BinarySearch relies on through the
      /// default comparer.
      /// </summary>
      public int CompareTo(Entry target)
      {
         Entry my = this;

         // textIdによる比較
         if (my.textId == target.textId)
         {
            return 0;
         }
         else if (my.textId < target.textId)
         {
            return -1;
         }
         else if (my.textId > target.textId)
         {
            return 1;
         }
         
         DebugUtil.LogError("compare is failed");

         return 1;
      }
   }
}
