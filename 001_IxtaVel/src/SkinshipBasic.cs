/*
 * Loads the skinship tuning table from a binary resource and answers friendship-level queries from
 * it. Load starts an asynchronous request through the scenario ResourceManager. Update polls that
 * request each frame, and once it is done AfterLoad reads a header (Root) followed by the
 * parameter block (Entry), then unloads the resource. Term releases any handle still held and
 * drops both objects.
 */
using UnityEngine;
using System.IO;

public class SkinshipBasic
{
	/// <summary>
	/// Must equal the version stored in the data file; Root.Load rejects any other value.
	/// </summary>
	private const int VERSION = 5;

	public class Root
	{
		private const int SIGNATURE_SIZE = 4;

		public char[] signature = new char[SIGNATURE_SIZE];



		/// <summary>
		/// Returns the offset just past the header, which is four signature characters plus a
		/// 4-byte version. It returns -1 when either check fails, and AfterLoad then skips Entry.
		/// With ofs 0, a valid header returns 8.
		/// </summary>
		public int Load( byte[] bytes, int ofs )
		{
			for( int i=0; i<SIGNATURE_SIZE; ++i ) {
				signature[i] = (char)bytes[ i ];
			}
			ofs += SIGNATURE_SIZE;

			if( signature[0] != 'S' || signature[1] != 'S' || signature[2] != 'B' || signature[3] != 'A' ) {
				DebugUtil.LogError( "Invalid signature: " + new string(signature) );
				return -1;
			}

			// BitConverter reads in the machine's byte order.
			int version = System.BitConverter.ToInt32( bytes, ofs );
			ofs += 4;

			if( version != VERSION ) {
				DebugUtil.LogError( string.Format( "Data version({0}) not match Runtime version({1})", version, VERSION ) );
				return -1;
			}

			return ofs;
		}

		public void Term()
		{

		}
	}




	/// <summary>
	/// Every value is stored as a 4-byte float, and the integer fields are truncated by the cast,
	/// so 2.9 becomes 2. The block is 18 scalars followed by the 7 choiseRatio entries, 100 bytes
	/// in all.
	/// </summary>
	public class Entry
	{
		public int normalClearNorm;
		public int normalMissCount;
		public int normalSetNorm;
		public int normalBadRatio;
		public float normalGoodLifeTime;
		public float normalBadLifeTime;
		public float normalShowInterval;

		public int reachClearNorm;
		public int reachMissCount;
		public int reachSetNorm;
		public int reachBadRatio;
		public float reachGoodLifeTime;
		public float reachBadLifeTime;
		public float reachShowInterval;

		public float heavenTimeLimit;

		public int friendshipLv3Required;
		public int friendshipLv2Required;
		public int friendshipLv1Required;

		public int[] choiseRatio = new int[7];

		/// <summary>
		/// Index 3 is the middle of the seven choiseRatio entries.
		/// </summary>
		public static int CHOISE_RATIO_CENTER_IDX = 3;


		/// <summary>
		/// Reads the fields in declaration order, so any reorder or added field needs the data file
		/// to match byte for byte.
		/// </summary>
		public int Load( byte[] bytes, int ofs )
		{
			normalClearNorm    = (int)System.BitConverter.ToSingle( bytes, ofs );  ofs += sizeof(float);
			normalMissCount    = (int)System.BitConverter.ToSingle( bytes, ofs );  ofs += sizeof(float);
			normalSetNorm      = (int)System.BitConverter.ToSingle( bytes, ofs );  ofs += sizeof(float);
			normalBadRatio     = (int)System.BitConverter.ToSingle( bytes, ofs );  ofs += sizeof(float);
			normalGoodLifeTime =      System.BitConverter.ToSingle( bytes, ofs );  ofs += sizeof(float);
			normalBadLifeTime  =      System.BitConverter.ToSingle( bytes, ofs );  ofs += sizeof(float);
			normalShowInterval =      System.BitConverter.ToSingle( bytes, ofs );  ofs += sizeof(float);
			reachClearNorm     = (int)System.BitConverter.ToSingle( bytes, ofs );  ofs += sizeof(float);
			reachMissCount     = (int)System.BitConverter.ToSingle( bytes, ofs );  ofs += sizeof(float);
			reachSetNorm       = (int)System.BitConverter.ToSingle( bytes, ofs );  ofs += sizeof(float);
			reachBadRatio      = (int)System.BitConverter.ToSingle( bytes, ofs );  ofs += sizeof(float);
			reachGoodLifeTime  =      System.BitConverter.ToSingle( bytes, ofs );  ofs += sizeof(float);
			reachBadLifeTime   =      System.BitConverter.ToSingle( bytes, ofs );  ofs += sizeof(float);
			reachShowInterval  =      System.BitConverter.ToSingle( bytes, ofs );  ofs += sizeof(float);
			heavenTimeLimit    =      System.BitConverter.ToSingle( bytes, ofs );  ofs += sizeof(float);
			friendshipLv3Required = (int)System.BitConverter.ToSingle( bytes, ofs );  ofs += sizeof(float);
			friendshipLv2Required = (int)System.BitConverter.ToSingle( bytes, ofs );  ofs += sizeof(float);
			friendshipLv1Required = (int)System.BitConverter.ToSingle( bytes, ofs );  ofs += sizeof(float);

			for( int i=0; i<choiseRatio.Length; ++i ) {
				choiseRatio[i] = (int)System.BitConverter.ToSingle( bytes, ofs );  ofs += sizeof(float);
			}

			return ofs;
		}

		public void Term()
		{

		}


	}








	private bool m_loading;

	private Root m_root = new Root();
	private Entry m_entry = new Entry();

	/// <summary>
	/// -1 means no resource handle is held.
	/// </summary>
	private int m_handle = -1;


	public SkinshipBasic()
	{
	}


	public Root Data
	{
		get { return m_root; }
	}

	public Entry Item
	{
		get { return m_entry; }
	}



	/// <summary>
	/// Only starts the request; Data and Item stay at their defaults until Update sees it finish.
	/// </summary>
	public void Load()
	{
		m_loading = true;
		
		ResourceManager resMgr = ScenarioCore.GetInstance().Backstage.ResManager;

		m_handle = resMgr.Load("Scenario/Skinship/skinship_basic.bin", true);
	}


	private void AfterLoad()
	{
		ResourceManager resMgr    = ScenarioCore.GetInstance().Backstage.ResManager;

		// Copies the asset's bytes out through a MemoryStream and BinaryReader into an array of
		// the same length.
		TextAsset bin = (TextAsset)resMgr.GetObject( m_handle );

		MemoryStream stream = new MemoryStream( bin.bytes );

		int size = (int)stream.Length;
		BinaryReader reader = new BinaryReader(stream);
		byte[] bytes = reader.ReadBytes(size);

		int ofs = 0;
		ofs = m_root.Load( bytes, ofs );
		// When the header is rejected, Entry keeps its default values.
		if( ofs >= 0 ) {
			ofs = m_entry.Load( bytes, ofs );
		}

		reader.Close();
		stream.Close();
		stream.Dispose();

		// The resource is released right after parsing; the parsed values stay in m_root and
		// m_entry.
		resMgr.Unload( m_handle );
		m_handle = -1;	
	}


	/// <summary>
	/// Unloads a handle that is still pending if Term comes before loading completes. After Term,
	/// Data and Item return null.
	/// </summary>
	public void Term()
	{
		ResourceManager resMgr = ScenarioCore.GetInstance().Backstage.ResManager;
		
		if( m_handle != -1 ) {
			resMgr.Unload( m_handle );
			m_handle = -1;
		}

		m_root.Term();
		m_root = null;

		m_entry.Term();
		m_entry = null;

	}



	public void Update()
	{
		if( m_loading ) {
			ResourceManager resMgr = ScenarioCore.GetInstance().Backstage.ResManager;
			
			if( resMgr.IsDone(m_handle) == true ) {
				m_loading = false;
				AfterLoad();
			}
		}
	}



	public bool IsLoading()
	{
		return m_loading;
	}



	/// <summary>
	/// Tests the highest threshold first. With thresholds of 100, 50 and 10, a value of 60 gives
	/// Lv2, 100 gives Lv3 and 5 gives Lv0.
	/// </summary>
	public SkinshipDefinition.FriendshipLv GetFriendshipLv( int friendshipValue )
	{
		if( friendshipValue >= this.Item.friendshipLv3Required ) {
			return SkinshipDefinition.FriendshipLv.Lv3;
		} else if( friendshipValue >= this.Item.friendshipLv2Required ) {
			return SkinshipDefinition.FriendshipLv.Lv2;
		} else if( friendshipValue >= this.Item.friendshipLv1Required ) {
			return SkinshipDefinition.FriendshipLv.Lv1;
		} else {
			return SkinshipDefinition.FriendshipLv.Lv0;
		}
	}
}
