/*
 * Loads a compiled scenario program from a binary TextAsset and unpacks it into a header, a
 * command list, a pool of static values, and dependency and public-key strings that point into
 * that pool. Load only asks the ResourceManager for the asset. Update must then be called
 * repeatedly until the manager reports the request done; at that point AfterLoad parses the bytes,
 * releases the asset and marks the resource valid. Callers check IsLoaded and then IsValid before
 * reading the lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class ScenarioProgramResource
{
   /// <summary>
   /// Type tag kept in the top byte of each static's leading 32-bit word. STATIC_VALUE_MASK
   /// (0x0F000000) keeps only bits 24–27 for the comparison.
   /// </summary>
   private enum StaticValueType : uint
   {
      Int    = 0x00000000,
      Float  = 0x01000000,
      String = 0x02000000
   }

   private const uint STATIC_VALUE_MASK = 0xF<<24;

   public RootHeader       m_rootHeader = new RootHeader();
   public List<string>     m_depends    = new List<string>();
   public List<string>     m_publicKeys = new List<string>();
   public List<Command>    m_commands   = new List<Command>();
   public List<object>     m_statics    = new List<object>();

   private bool m_loading = false;
   private bool m_valid   = false;
   /// <summary>
   /// -1 means no asset handle is held, while a 0 returned by the ResourceManager is treated as a
   /// failed request.
   /// </summary>
   private int  m_handle  = -1;

   public ScenarioProgramResource()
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

   /// <summary>
   /// Releases any handle still held, so only one asset is tracked at a time. Returns false if the
   /// manager hands back handle 0.
   /// </summary>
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
         DebugUtil.LogError("Script is not found or invalid: " + m_handle);
         m_valid = false;
         return;
      }
      // The whole asset is copied into one array, so every later read is an absolute offset into
      // it.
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
         // RootHeader.Load consumes the 40-byte header. After that, the section offsets stored in
         // the header, not its return value, decide where reading continues.
         int ofs = 0;

         // RootHeader 
         ofs = m_rootHeader.Load(bytes, ofs);

         // 依存関係
         ofs = m_rootHeader.dependsOfs;
         // The depends and public-key tables hold only 4-byte indexes into the static pool. They
         // are resolved to strings after the pool has been built.
         List<uint> staticsDependsIndex = new List<uint>();
         for (int i = 0; i < m_rootHeader.numDepends; i++)
         {
            uint staticsIndex = System.BitConverter.ToUInt32(bytes, ofs);
            ofs += 4;

            staticsDependsIndex.Add(staticsIndex);
         }

         // 公開キー
         ofs = m_rootHeader.publicKeyOfs;
         List<uint> staticsPublicKeysIndex = new List<uint>();
         for (int i = 0; i < m_rootHeader.numPublicKeys; i++)
         {
            uint staticsIndex = System.BitConverter.ToUInt32(bytes, ofs);
            ofs += 4;

            staticsPublicKeysIndex.Add(staticsIndex);
         }

         // コマンド
         if (ofs != m_rootHeader.cmdsOfs)
         {
            // The command table should start right after the public-key table. On a mismatch the
            // error is logged and reading jumps to cmdsOfs from the header.
            DebugUtil.LogError( string.Format("invalid ofs {0} != {1}", ofs, m_rootHeader.cmdsOfs) );
            ofs = m_rootHeader.cmdsOfs;
         }
         m_commands.Clear();
         m_statics.Clear();
         // Each command is 16 bytes: a mnemonic followed by three operands.
         for (int i = 0; i < m_rootHeader.numCmds; i++)
         {
            Command command = new Command();
            ofs = command.Load(bytes, ofs);
            m_commands.Add(command);
         }

         // 静的リソース
         for (int i = 0; i < m_rootHeader.numStatics; i++)
         {
            // Statics are read straight after the commands. Each starts with a 32-bit word whose
            // masked top bits choose the type. Int and Float take the next 4 bytes. For a String,
            // the low 24 bits give its UTF-8 byte length, e.g. 0x02000005 is followed by 5 bytes
            // of text.
            uint value = System.BitConverter.ToUInt32(bytes, ofs);
            ofs += 4;
            
            uint type = value & STATIC_VALUE_MASK;
            switch ( (StaticValueType)type)
            {
            case StaticValueType.Int:
               m_statics.Add(System.BitConverter.ToInt32(bytes, ofs));
               ofs += 4;
               continue;
            
            case StaticValueType.Float:
               m_statics.Add(System.BitConverter.ToSingle(bytes, ofs));
               ofs += 4;
               continue;

            case StaticValueType.String:
               break;

            default:
               // An unrecognised tag adds no entry to m_statics and advances only past the tag
               // word.
               continue;
            }

            uint strLength = value & 0x00FFFFFF;
            byte[] strBuffer = new byte[strLength];
            for (uint strIndex = 0; strIndex < strLength; strIndex++)
            {
               strBuffer[strIndex] = bytes[ofs + strIndex];
            }
            ofs += (1*(int)strLength);

            m_statics.Add(Encoding.UTF8.GetString(strBuffer));
         }

         // 依存情報登録
         m_depends.Clear();
         foreach (uint depIndex in staticsDependsIndex)
         {
            // The indexed static must be a string, or the cast throws InvalidCastException. An
            // index past the end of the pool throws ArgumentOutOfRangeException.
            string dep = (string)m_statics[(int)depIndex];
            m_depends.Add(dep);
         }

         // 公開キー登録
         m_publicKeys.Clear();
         foreach (uint pubKeyIndex in staticsPublicKeysIndex)
         {
            string pubKey = (string)m_statics[(int)pubKeyIndex];
            m_publicKeys.Add(pubKey);
         }

         // 開放
         resManager.Unload( m_handle );
         // The raw asset is released once parsed. The parsed lists stay in memory until Unload or
         // the next completed load.
         m_handle = -1;

         // 終了
         m_valid = true;
      }
	}

	/// <summary>
	/// True whenever no request is pending, including before the first Load. Success is reported
	/// separately by IsValid.
	/// </summary>
	public bool IsLoaded()
	{
      return (!m_loading);
	}

	public bool IsValid()
	{
      return m_valid;
	}

   public List<string> GetDepends()
   {
      return m_depends;
   }

   public List<string> GetPublicKeys()
   {
      return m_publicKeys;
   }

	/// <summary>
	/// Clears commands and statics only. m_depends, m_publicKeys and m_valid keep their current
	/// values.
	/// </summary>
	public void Unload()
	{
      ResourceManager resManager = ScenarioCore.GetInstance().Backstage.ResManager;
      if (m_handle != -1){
         resManager.Unload( m_handle );
         m_handle = -1;
      }
      m_commands.Clear();
      m_statics.Clear();
	}



   /// <summary>
   /// Header layout: a 4-byte signature, the version, then count/offset pairs for depends, public
   /// keys, commands and statics. Every value is an Int32 read with BitConverter in host byte
   /// order.
   /// </summary>
   public class RootHeader
   {
      private const int SIGNATURE_SIZE = 4;

      private const int VERSION        = 6;

      public char[] signature = new char[SIGNATURE_SIZE];
      public int version;
      public int numDepends;
      public int dependsOfs;
      public int numPublicKeys;
      public int publicKeyOfs;
      public int numCmds;
      public int cmdsOfs;
      public int numStatics;
      public int staticsOfs;

      public RootHeader()
      {
      }
      public int Load(byte[] bytes, int ofs)
      {
         // シグネチャのchar[4]への変換
         for (int i = 0; i < SIGNATURE_SIZE; i++)
         {
            // The signature is always taken from the first four bytes of the array, whatever ofs
            // is passed in.
            signature[i] = (char)bytes[i];
         }
         ofs += 4;

         // バージョン
         this.version = System.BitConverter.ToInt32(bytes, ofs);
         ofs += 4;
         // On a version mismatch only the error is logged. The count and offset fields keep their
         // previous values (zero on a new header), and the caller goes on parsing.
         if (this.version != VERSION)
         {
            DebugUtil.LogError( string.Format("Data version({0}) not match Runtime version({1})", this.version, VERSION) );
            return ofs;
         }

         // 依存関係情報
        this.numDepends = System.BitConverter.ToInt32(bytes, ofs);
        ofs += 4;
        this.dependsOfs = System.BitConverter.ToInt32(bytes, ofs);
        ofs += 4;
            
         // 公開キー情報
         this.numPublicKeys = System.BitConverter.ToInt32(bytes, ofs);
         ofs += 4;
         this.publicKeyOfs = System.BitConverter.ToInt32(bytes, ofs);
         ofs += 4;

         // コマンド情報
         this.numCmds = System.BitConverter.ToInt32(bytes, ofs);
         ofs += 4;
         this.cmdsOfs = System.BitConverter.ToInt32(bytes, ofs);
         ofs += 4;

         // 静的リソース情報
         this.numStatics = System.BitConverter.ToInt32(bytes, ofs);
         ofs += 4;
         this.staticsOfs = System.BitConverter.ToInt32(bytes, ofs);
         ofs += 4;

         return ofs;
      }
   }



   public class Command
   {
      private const int NUM_OPERANDS = 3;
      public int    mnemonic;
      public int[]  operands = new int[NUM_OPERANDS];

      public Command()
      {
      }
      public int Load(byte[] bytes, int ofs)
      {
         this.mnemonic = System.BitConverter.ToInt32(bytes, ofs);
         ofs += 4;
         for (int i = 0; i < NUM_OPERANDS; i++)
         {
            this.operands[i] = System.BitConverter.ToInt32(bytes, ofs);
            ofs += 4;
         }

         return ofs;
      }
   }
}
