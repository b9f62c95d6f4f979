/*
 * Chooses a wake-up voice label for a given TYPE from a list of settings. LoadSetting asks
 * ResourceManager for the settings asset, and a coroutine waits for it and unpacks the MsgPack
 * data into SettingData entries sorted by descending priority. Only then is the finished flag set,
 * so Check should not run before IsFinishedLoadSetting is true. Check reads the clock, the last
 * event idol and its friendship, and per-setting play counts saved in UserData. The first setting
 * that passes the time window, count, date and friendship tests is counted, saved back and turned
 * into a label from idol and voice numbers.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using MsgPack;

public class WakeupVoice : MonoBehaviour {

	public enum TYPE
	{
		TITLE = 0,
		SLEEP,
		_RESERVE0,
		_RESERVE1
	}

	public enum CATEGORY
	{
		EVERYDAY = 0,
		MEMORIALDAY,
		EVERYWEEK,
		BIRTHDAY,
	}

	/// <summary>
	/// One setting row, filled from packed-data keys of the same names; count caps how often the
	/// row may match between resets.
	/// </summary>
	public class SettingData
	{
		public int id;
		public WakeupVoice.TYPE type;
		public WakeupVoice.CATEGORY category;

		public int month;
		public int day;
		public int numDay;
		public int startHour;
		public int startMinute;
		public int endHour;
		public int endMinute;
		public int count;

		public int dayofweek;
		public int friendship;
		public int birthday;

		public int voiceNo;

		public int priority;

		public SettingData(
			int id,
			WakeupVoice.TYPE type,
			WakeupVoice.CATEGORY category,
			int month,
			int day,
			int numDay,
			int startHour,
			int startMinute,
			int endHour,
			int endMinute,
			int count,
			int dayofweek,
			int friendship,
			int birthday,
			int voiceNo,
			int priority
		){
			this.id = id;
			this.type = type;
			this.category = category;

			this.month = month;
			this.day = day;
			this.numDay = numDay;
			this.startHour = startHour;
			this.startMinute = startMinute;
			this.endHour = endHour;
			this.endMinute = endMinute;
			this.count = count;

			this.dayofweek = dayofweek;
			this.friendship = friendship;
			this.birthday = birthday;

			this.voiceNo = voiceNo;

			this.priority = priority;
		}
	}

	const int TUTORIAL_END_EVID = 3;

	const string SETTING_FILE_PATH = "WakeupVoice/WakeUpVoiceSettings";

	/// <summary>
	/// Produces e.g. V_BOOT_05_012 for idol 5 and voice 12, zero-padding the numbers to 2 and 3
	/// digits.
	/// </summary>
	readonly string m_laberFormat = "V_BOOT_{0, 2:D2}_{1, 3:D3}";

	int m_nHandle = -1;
	static WakeupVoice s_Instance;

	List<SettingData> m_SettingList;

	bool m_isFinishLoadSetting;
	bool m_isCheckingSetting;

	/// <summary>
	/// s_Instance is assigned only by the Instance getter, so this check fires only after that
	/// getter has run, and it logs without stopping construction.
	/// </summary>
	public WakeupVoice()
	{
		
		if( s_Instance != null )
		{
			DebugUtil.LogError("WakeupVoice : Cannot have two instances.");
			return;
		}
	}

	/// <summary>
	/// Lazily finds the object named WakeupVoice and caches its component; returns null if none
	/// exists.
	/// </summary>
	public static WakeupVoice Instance
	{
		get
		{
			if( s_Instance == null )
			{
				GameObject instance = GameObject.Find("WakeupVoice");
				if( instance != null )
				{
					s_Instance = instance.GetComponent<WakeupVoice>();
				}

			}
			return s_Instance;
		}
	}

	
	static ResourceManager m_resource;
	static ResourceManager ResourceMgr
	{
		get{
			if( m_resource == null ){
				GameObject goResourceManager = GameObject.Find("ResourceManager");
				if( goResourceManager != null ){
					m_resource = goResourceManager.GetComponent<ResourceManager>();
				}
			}
			return m_resource;
		}
	}
	

	/// <summary>
	/// Unloads any previous handle before requesting the asset again and clears the finished flag
	/// so callers wait for the new list.
	/// </summary>
	void loadSetting()
	{
		m_isFinishLoadSetting = false;

		if (m_nHandle != -1) {
			ResourceMgr.Unload (m_nHandle);
		}
		m_nHandle = ResourceMgr.Load( SETTING_FILE_PATH, true );

		StartCoroutine( waitLoading() );
	}

	bool isFinishedLoadSetting()
	{
		return m_isFinishLoadSetting;
	}

	bool isCheckingSetting()
	{
		return m_isCheckingSetting;
	}

	void setCheckingSetting( bool isCheckingSetting )
	{
		m_isCheckingSetting = isCheckingSetting;
	}

	private IEnumerator waitLoading()
	{

		while( !ResourceMgr.IsDone( m_nHandle ) )
		{
			yield return null;
		}

		createSettingFromRes();
		m_isFinishLoadSetting = true;
	}

	private void createSettingFromRes()
	{

		m_SettingList = new List<SettingData>();

		StringBoxingPacker packer = new StringBoxingPacker();

		TextAsset text = (TextAsset)ResourceMgr.GetObject(m_nHandle);

		// The asset is expected to unpack to an array of maps; non-map elements are skipped, and a
		// map missing any key is logged and skipped.
		object[] settings = (object[])packer.Unpack(text.bytes);

		foreach (object obj in settings) {
			try{
				Dictionary<object, object> dicObj = obj as Dictionary<object, object>;
				if ((object)dicObj == null) {
					continue;
				}

				int id = (int)dicObj ["id"];
				WakeupVoice.TYPE type = (WakeupVoice.TYPE)(int)dicObj ["type"];
				WakeupVoice.CATEGORY category = (WakeupVoice.CATEGORY)(int)dicObj ["category"];
				int month = (int)dicObj ["month"];
				int day = (int)dicObj ["day"];
				int numDay = (int)dicObj ["numDay"];
				int startHour = (int)dicObj ["startHour"];
				int startMinute = (int)dicObj ["startMinute"];
				int endHour = (int)dicObj ["endHour"];
				int endMinute = (int)dicObj ["endMinute"];
				int count = (int)dicObj ["count"];
				int dayofweek = (int)dicObj ["dayofweek"];
				int friendship = (int)dicObj ["friendship"];
				int birthday = (int)dicObj ["birthday"];
				int voiceNo = (int)dicObj ["voiceNo"];
				int priority = (int)dicObj ["priority"];

				WakeupVoice.SettingData keta = new WakeupVoice.SettingData (
					id, type, category, month, day, numDay, startHour, startMinute, endHour, endMinute, count, dayofweek, friendship, birthday, voiceNo, priority
				);

				m_SettingList.Add (keta);

			}catch(System.Collections.Generic.KeyNotFoundException e){
				DebugUtil.LogError( e );
				DebugUtil.LogError( "Setting data is wrong" );
			}
		}



		// Higher priority first, e.g. priorities 1, 5, 3 sort to 5, 3, 1; the first matching
		// setting in this order wins.
		m_SettingList.Sort ( delegate( WakeupVoice.SettingData a, WakeupVoice.SettingData b )
			{
				return b.priority - a.priority;
			}
		);
	}

	/// <summary>
	/// Packs minutes of day into bits 0–10 (0–1439 fits in 11 bits), day into 11–15, month into
	/// 16–19 and the low 12 bits of year from bit 20. For example, 13:05 gives 785 in the low bits.
	/// </summary>
	uint makeCheckTime(int year, int month, int day, int hour, int minute)
	{
		uint result = (uint)(((hour * 60) + minute) & 0x7FF);
		result |= (uint)((day & 0x1f) << 11);
		result |= (uint)((month & 0xf) << 16);
		result |= (uint)((year & 0x0fff) << 20);

		return result;
	}

	private string checkVoice( int type )
	{
		// 最後に一緒にいるアイドル.
		int nLastIdol = UserData.GetLastEventIdol();
		// With no last idol but the tutorial-end event present, an idol is picked from 1 to
		// IdolNum; Random.Range excludes its upper int bound, hence the +1.
		if ((nLastIdol == 0) && (IdolWork.GetEventInfo (TUTORIAL_END_EVID) != null)) {
			nLastIdol = UnityEngine.Random.Range (1, IdolWork.IdolNum+1);	// 0 はダメ！
		}

		UserData.WakeupVoiceCheckWithSettings checkData = UserData.GetWakeupVoiceCheckWithSettings (type);

		if (checkData == null) {
			DebugUtil.LogWarning("checkData is Null");
			return null;
		}

		DateTime now = DateTime.Now;

		DebugUtil.LogWarning( now.ToString("s") );

		int    nYear   = now.Year;
		int    nMonth  = now.Month;
		int    nDay    = now.Day;
		int    nHour   = now.Hour;
		int    nMinute = now.Minute;
		// Shifts DayOfWeek from 0–6 to 1–7 for comparison with dayofweek.
		int    nDayOfWeek = Int32.Parse(((Enum)now.DayOfWeek).ToString("d")) + 1;	// 0～6を stringで処理の後 1～7 に変換
		int    nDayOfYear = now.DayOfYear;
		int    nFriendship = UserData.GetLastEventIdolFriendship();
		int    nMinuteCount = nHour*60 + nMinute;
		uint   uCheckTime = makeCheckTime( nYear, nMonth, nDay, nHour, nMinute );

		// Masking off the low 11 bits compares only the date part, so counts reset the first time
		// a check runs on a later day than the last recorded match.
		if( (uCheckTime & 0xFFFFF800) > ( checkData.checkTime & 0xFFFFF800) )	// Hour,Minute 部分を除いて比較
		{
			checkData.ResetCount();
		}
		string ret = null;

		ret = checkVoiceSetting( checkData, type, nLastIdol, uCheckTime, nYear, nMonth, nDay, nHour, nMinute, nDayOfWeek, nDayOfYear, nFriendship, nMinuteCount );

		// If nothing matched, the counts are reset and the scan is repeated once, so settings that
		// reached their limit become eligible again.
		if( ret == null ){
			checkData.ResetCount();
			ret = checkVoiceSetting( checkData, type, nLastIdol, uCheckTime, nYear, nMonth, nDay, nHour, nMinute, nDayOfWeek, nDayOfYear, nFriendship, nMinuteCount );
		}

		return ret;
	}

	private string checkVoiceSetting( 
	                  UserData.WakeupVoiceCheckWithSettings checkData, 
		              int nType,
		              int nLastIdol,
					  uint uCheckTime,
					  int nYear,
					  int nMonth,
					  int nDay,
					  int nHour,
					  int nMinute,
					  int nDayOfWeek,
					  int nDayOfYear,
					  int nFriendship,
					  int nMinuteCount
	){

		string ret = null;

		for (int i = 0; i < m_SettingList.Count; i++) {
			WakeupVoice.SettingData data = m_SettingList [i];

			if (data.type != (WakeupVoice.TYPE)nType) {
				continue;
			}

			int nSDHM = data.startHour*60 + data.startMinute;			// start Count
			int nEDHM = data.endHour*60 + data.endMinute;				// end Count

			// The window is half-open in minutes of day, e.g. 6:00–9:30 covers 360 to 569; a
			// window whose end is not after its start never matches.
			if (nMinuteCount >= nSDHM && nMinuteCount < nEDHM) {

				// Times this setting has matched since the last reset, or 0 if it has no entry.
				int c = 0;
				if ( checkData.count.ContainsKey (data.id)) {
					c = checkData.count [data.id];
				}

				// count OK
				if (c < data.count) {

					//date check
					if( data.category == WakeupVoice.CATEGORY.EVERYDAY ){

					}else{
						if(data.category == WakeupVoice.CATEGORY.EVERYWEEK){
							if( nDayOfWeek != data.dayofweek ){
								DebugUtil.LogWarning("iDayofWeek = " + nDayOfWeek + ": data.dayofweek = " + data.dayofweek);
								continue;
							}
						}else{
							if( data.category == WakeupVoice.CATEGORY.BIRTHDAY ){
								// A birthday of 0 means the player's own birthday from UserData.
								// Otherwise the setting's month and day are used, and when an idol
								// is set its number is replaced by birthday, a change that carries
								// over to later settings in this scan.
								if( data.birthday == 0 ){
									if( (nMonth != UserData.GetBirthMonth()) || (nDay != UserData.GetBirthDay()) ){
										continue;
									}
								}else{
									if( nMonth == data.month && nDay == data.day ){
										if( nLastIdol > 0 ){
											nLastIdol = data.birthday;
										}
									}else{
										continue;
									}
								}
							}else{
								if( data.category == WakeupVoice.CATEGORY.MEMORIALDAY ){
									// Eligible from the setting's month and day in the current
									// year for numDay days, e.g. day of year 100 with numDay 3
									// covers 100–102.
									DateTime vTime = new DateTime( nYear, data.month, data.day );
									int nVoiceDayOfYear = vTime.DayOfYear;

									if( nDayOfYear < (nVoiceDayOfYear) || nDayOfYear >= ( nVoiceDayOfYear+data.numDay ) ){
										continue;
									}
								}
							}
						}
					}

					if( nLastIdol == 0 ){
						DebugUtil.LogWarning("lastIdol == 0");
					}else{
						//friendship & birthday
						if( nFriendship >= data.friendship ){
							// On a match the check time and this setting's count (stored as a
							// byte) are updated and saved before the label is built.
							checkData.checkTime = uCheckTime;

							if (checkData.count.ContainsKey (data.id)) {
								checkData.count [data.id] = (byte)(c + 1);
							} else {
								checkData.count.Add (data.id, (byte)(c + 1));
							}
							UserData.SetWakeupVoiceCheckWithSettings (checkData, nType);

							DebugUtil.Log("Format = " + m_laberFormat + ": lastIdol = " + nLastIdol + ": no = " + data.voiceNo) ;

							ret = string.Format (m_laberFormat, nLastIdol, data.voiceNo );

							break;
						}
					}
				}
			}
		}

		return ret;
	}

	void init()
	{

	}

	void releaseSetting()
	{
		if (m_SettingList != null) {
			m_SettingList.Clear ();
			m_SettingList = null;
		}
	}

	public static string Check(  int type )
	{
		return Instance.checkVoice( type );
	}

	public static void LoadSetting()
	{
		Instance.loadSetting();
	}

	public static bool IsFinishedLoadSetting()
	{
		return Instance.isFinishedLoadSetting();
	}

	public static bool IsCheckingSetting()
	{
		return Instance.isCheckingSetting();
	}

	public static void SetCheckingSetting( bool isCheckingSetting )
	{
		Instance.setCheckingSetting(isCheckingSetting);
	}


}
