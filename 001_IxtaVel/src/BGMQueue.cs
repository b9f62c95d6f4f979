/*
 * Holds one shared, lazily created playlist of id/label pairs behind static wrappers that forward
 * to private instance methods. Entries are added or inserted, then read one at a time through a
 * play index. Stepping past the last entry wraps to index 0 and reshuffles the list, so each pass
 * through the playlist uses a new random order.
 */
using UnityEngine;
using System.Collections.Generic;

public class BGMQueue {

	/// <summary>
	/// Single shared instance, set by the constructor on first creation and reached by every static
	/// member through Instance.
	/// </summary>
	static BGMQueue s_Instance;

	public class BgmInfo
	{
		public int id;
		public string label;

		public BgmInfo( int id, string label)
		{
			this.id = id;
			this.label = label;
		}
	}

	List<BgmInfo> m_InfoList;
	/// <summary>
	/// Index of the current entry; the current-entry getters treat any value outside 0..Count-1 as
	/// no entry.
	/// </summary>
	int m_nPlayIndex;

	public BGMQueue()
	{
		// 既にインスタンスが作られていたら終了
		if (s_Instance != null)
		{
			return;
		}

		s_Instance = this;
	}
	
	private void init()
	{
		m_InfoList = new List<BgmInfo>();
		m_nPlayIndex = 0;
	}

	private void play()
	{
		if( m_InfoList.Count >= 1)
		{
			shuffle();
			m_nPlayIndex = 0;
		}
	}

	private void clear()
	{
		m_InfoList.Clear();
		m_nPlayIndex = 0;
	}

	private void add( int id, string label)
	{
		m_InfoList.Add( new BgmInfo( id, label));
	}

	/// <summary>
	/// Positions are clamped into 0..Count-1, so a position at or past the end inserts before the
	/// last entry. For example, pos 9 on a 3-entry list inserts at index 2, and an empty list
	/// inserts at 0.
	/// </summary>
	private void insert( int id, string label, int pos)
	{
		try
		{
			if (m_InfoList.Count == 0)
			{
				pos = 0;
			}
			else if (pos < 0)
			{
				pos = 0;
			}
			else if (pos >= m_InfoList.Count)
			{
				pos = m_InfoList.Count - 1;
			}
			m_InfoList.Insert( pos, new BgmInfo( id, label));
		}
		catch (System.ArgumentOutOfRangeException e)
		{
			// If Insert still rejects the index, the error is logged and the entry is appended
			// instead.
			DebugUtil.LogError(e);
			add(id, label);
		}
	}

	private void shuffle()
	{
		if( m_InfoList.Count > 1)
		{
			// 退避
			BgmInfo[] infos = m_InfoList.ToArray();
			// The list is copied to an array and cleared, so the shuffled array can be re-added in
			// its new order.
			clear();

			System.Random rng = new System.Random();

			int n = infos.Length;

			// Walks n down to 1, each time picking a random slot k from 0..n and swapping it into
			// slot n.
			while (n > 1) {
				n--;
				int k = rng.Next(n + 1);
				BgmInfo temp = infos[k];
				infos[k] = infos[n];
				infos[n] = temp;
			}

			foreach (BgmInfo info in infos)
			{
				add(info.id, info.label);
			}
		}
		// The index resets even for lists of zero or one entry, where no shuffle happens.
		m_nPlayIndex = 0;
	}

	private string getLabel()
	{
		if( m_InfoList.Count > 0 && m_nPlayIndex >= 0 && m_nPlayIndex < m_InfoList.Count)
		{
			return m_InfoList[m_nPlayIndex].label;
		}
		return null;
	}

	private string getNextLabel()
	{
		if( m_InfoList.Count > 0)
		{
			// Advances with wraparound: with 3 entries the index goes 0→1→2→0, and reaching 0
			// reshuffles before the new first entry is returned.
			m_nPlayIndex = (m_nPlayIndex + 1) % m_InfoList.Count;

			if( m_nPlayIndex == 0)
			{
				shuffle();
			}

			return m_InfoList[m_nPlayIndex].label;
		}
		return null;
	}

	private BgmInfo getInfo()
	{
		if( m_InfoList.Count > 0 && m_nPlayIndex >= 0 && m_nPlayIndex < m_InfoList.Count)
		{
			return m_InfoList[m_nPlayIndex];
		}
		return null ;
	}

	private BgmInfo getNextInfo()
	{
		if( m_InfoList.Count > 0)
		{
			m_nPlayIndex = (m_nPlayIndex + 1) % m_InfoList.Count;

			if( m_nPlayIndex == 0)
			{
				shuffle();
			}

			return m_InfoList[m_nPlayIndex];
		}
		return null;
	}
	
	private int getId()
	{
		if( m_InfoList.Count > 0 && m_nPlayIndex >= 0 && m_nPlayIndex < m_InfoList.Count)
		{
			return m_InfoList[m_nPlayIndex].id;
		}
		// 0 stands for no current entry.
		return 0;
	}
	
	private int getNum()
	{
		return m_InfoList.Count;
	}

	public static BGMQueue Instance
	{
		get
		{
			if (s_Instance == null)
			{
				// init allocates the list, so it must follow construction before any other member
				// is used.
				new BGMQueue();
				s_Instance.init();
			}
			return s_Instance;
		}
	}


	public static void Clear()
	{
		Instance.clear();
	}

	public static void Add( int id, string label)
	{
		Instance.add( id, label);
	}

	public static void Insert( int id, string label, int pos)
	{
		Instance.insert( id, label, pos);
	}

	public static void Shuffle()
	{
		Instance.shuffle();
	}

	public static string GetLabel()
	{
		return Instance.getLabel();
	}

	public static string GetNextLabel()
	{
		return Instance.getNextLabel();
	}

	public static BgmInfo GetInfo()
	{
		return Instance.getInfo();
	}
	
	public static BgmInfo GetNextInfo()
	{
		return Instance.getNextInfo();
	}

	public static int GetId()
	{
		return Instance.getId();
	}
	
	public static int Count
	{
		get
		{
			return Instance.getNum();
		}
	}
}
