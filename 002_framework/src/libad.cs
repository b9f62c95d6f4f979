/*
 * Drives a sound engine held in a Java object by one of two call paths, chosen once in Init from
 * AndroidPlugin.IsART. On ART the engine is reached through Unity's AndroidJavaObject; otherwise
 * Init creates the object and looks up its method IDs through the JNI and JavaVM helpers. Each
 * later public method branches on the stored m_isART flag, so Init must run first. Each Java
 * method replies with a string that SdUtil.str2int turns into an int, and several methods treat a
 * negative value as failure. A per-channel volume cache in m_chParam lets SetVolume skip repeated
 * positive volumes.
 */
using System;
using System.Runtime.InteropServices;

using UnityEngine;

public static class libad {
	
	// public define
	public const int	STOPPED			=	0x00;
	public const int	STOPPING		=	0x01;
	public const int	ENTRY			=	0x02;
	public const int	PLAYING			=	0x03;
	public const int	PAUSE			=	0x04;

	/// <summary>
	/// Init replaces the default 16 with nVoices + 1 when nVoices is positive; for example, 8 gives
	/// 9. This count sizes m_chParam, so channel indexes run from 0 to m_nVoices - 1.
	/// </summary>
	private static int				m_nVoices = 16;	// 再生ボイス数(FM+SSG+ADPCM)
	
	// JavaClass
	private const string			_libadJavaClass = "com/kde/lpp/CLibad";
	/// <summary>
	/// On the non-ART path this holds a global reference to the Java instance created in Init, and
	/// every JNI method call targets it.
	/// </summary>
	private static IntPtr			m_libadJavaClass = IntPtr.Zero;
	// 初期化
	private static int				m_ptrInit;
	/// <summary>
	/// Like m_ptrInit above, these method IDs are set only on the non-ART path of Init and read
	/// only on that path.
	/// </summary>
	private static int				m_ptrShutDown;
	// データセット
	private static int				m_ptrSetDataRootFolder;
	// Update
	private static int				m_ptrUpdate;
	private static int				m_ptrSuspend;
	private static int				m_ptrResume;
	// 再生
	private static int				m_ptrPlay;
	private static int				m_ptrPlayHash;
	// ストップ
	private static int				m_ptrStop;
	// ポーズ
	private static int				m_ptrPauseOn;
	private static int				m_ptrPauseOff;
	// ボリューム
	private static int				m_ptrVolume;
	// ゲットボリューム
	private static int				m_ptrGetVolume;
	// セットループ
	private static int				m_ptrSetLoop;
	
	// 再生状態
	private static int				m_ptrGetPlayStat;

	// ChParam
	private struct	ChParam
	{
		/// <summary>
		/// Last volume stored for the channel. reset sets it to -1, which never equals a positive
		/// request, so the first SetVolume on a channel is not skipped.
		/// </summary>
		public int	vol;
		
		public void	reset()
		{
			vol = -1;
		}
	};
	
	/// <summary>
	/// One entry per voice, allocated only after the engine reports success in Init. Play and
	/// SetVolume index it by channel, so calling them before Init, or with ch outside the voice
	/// range, throws.
	/// </summary>
	private static ChParam[]		m_chParam;
	
	//-----------------------------------------------
	//	ART
	//-----------------------------------------------
	private static bool				m_isART;
	/// <summary>
	/// Engine instance for the ART path; ShutDown sets it to null after a successful shutdown.
	/// </summary>
	private static AndroidJavaObject	m_objLibad;

	//-------------------------------------------------
	//	初期化
	//-------------------------------------------------
	public static string Init(string dataPath, int nVoices)
	{
		// The VM kind is decided here and kept until Init runs again; no other method re-checks
		// it.
		m_isART = AndroidPlugin.IsART();
		
		int result;

		if (m_isART) {
			m_objLibad = new AndroidJavaObject("com.kde.lpp.CLibad");
			
			if (nVoices > 0) {
				m_nVoices = nVoices + 1;
			}
			
			// A null or empty path is rejected after the Java object is created but before the
			// engine's Init is called, so m_chParam stays unallocated.
			if (string.IsNullOrEmpty(dataPath)) {
				return ("can't init.");
			}

			_logD ("call init");
			string initStr = m_objLibad.Call<string>("Init", m_nVoices, dataPath);
			_logD ("ART:ret init");
			
			// リターン値は、初期化が成功していればポインタの値を「文字列」に変換して渡される。
			result = SdUtil.str2int(initStr);
			// Only a negative parsed value counts as failure; zero or any positive value is
			// success.
			if (result < 0) {
				return ("init error.");
			}
			
			// ch
			m_chParam = new ChParam[m_nVoices];
			for (int i = 0; i < m_nVoices; i++) {
				m_chParam[i].reset();
			}
			
			return (string.Empty);
		}
		///////////////////////////////////
		//	split 
		///////////////////////////////////
		
		// JavaVMをスレッドにアタッチ
		JavaVM.AttachCurrentThread();

		// クラス取得
		IntPtr classID = JNI.FindClass(_libadJavaClass);

		// 初期化
		int mid = JNI.GetMethodID(classID, "<init>", "()V");
		// The object is built with the no-argument constructor found through the "<init>" ID
		// above.
		IntPtr ptrJava = JNI.NewObject(classID, mid);
		// A global reference keeps the instance usable across later calls, unlike the local
		// reference returned by NewObject.
		m_libadJavaClass = JNI.NewGlobalRef(ptrJava);
		
		// メソッドID取得
		m_ptrInit = JNI.GetMethodID(classID, "Init", "(ILjava/lang/String;)Ljava/lang/String;");
		m_ptrShutDown = JNI.GetMethodID(classID, "ShutDown", "()Ljava/lang/String;");
		
		m_ptrSetDataRootFolder = JNI.GetMethodID(classID, "SetDataRootFolder", "(Ljava/lang/String;)Ljava/lang/String;");
		
		m_ptrUpdate = JNI.GetMethodID(classID, "Update", "()Ljava/lang/String;");
		m_ptrSuspend = JNI.GetMethodID(classID, "Suspend", "()Ljava/lang/String;");
		m_ptrResume = JNI.GetMethodID(classID, "Resume", "()Ljava/lang/String;");
		
		// Each signature must match its Java method exactly. SdPlay takes an int channel, a String
		// name and two ints, and every method here returns a String that callers parse as an int.
		m_ptrPlay = JNI.GetMethodID(classID, "SdPlay", "(ILjava/lang/String;II)Ljava/lang/String;");
		m_ptrPlayHash = JNI.GetMethodID(classID, "SdPlayHash", "(IIII)Ljava/lang/String;");
		m_ptrStop = JNI.GetMethodID(classID, "SdStop", "(I)Ljava/lang/String;");
		
		m_ptrPauseOn = JNI.GetMethodID(classID, "SdPauseOn", "(I)Ljava/lang/String;");
		m_ptrPauseOff = JNI.GetMethodID(classID, "SdPauseOff", "(I)Ljava/lang/String;");
		
		m_ptrVolume = JNI.GetMethodID(classID, "SdVolume", "(II)Ljava/lang/String;");
		m_ptrGetVolume = JNI.GetMethodID(classID, "SdGetVolume", "(I)Ljava/lang/String;");
		
		m_ptrSetLoop = JNI.GetMethodID(classID, "SdSetLoop", "(III)Ljava/lang/String;");

		m_ptrGetPlayStat = JNI.GetMethodID(classID, "SdGetPlayStat", "(I)Ljava/lang/String;");
		
		if (nVoices > 0) {
			m_nVoices = nVoices + 1;
		}
		
		// The Java string made here is released by str2ptrRelease right after the Init call
		// returns.
		IntPtr dataPtr = str2ptr(dataPath);
		
		if (dataPtr.Equals(null)) {
			return ("can't init.");
		}

		_logD ("call init");
		// Arguments follow the (ILjava/lang/String;) signature: the voice count first, then the
		// data path.
		IntPtr initPtr = JNI.CallObjectMethod(m_libadJavaClass, m_ptrInit , new IntPtr(m_nVoices), dataPtr); 
		_logD ("ret init");
		
		str2ptrRelease(dataPtr);
		
		// リターン値は、初期化が成功していればポインタの値を「文字列」に変換して渡される。
		result = SdUtil.str2int( ptr2str( initPtr ) );
		if (result < 0) {
			return ("init error.");
		}
		
		// ch
		m_chParam = new ChParam[m_nVoices];
		for (int i = 0; i < m_nVoices; i++) {
			m_chParam[i].reset();
		}
		
		return (string.Empty);
	}
	
	//-------------------------------------------------
	//	終了
	//-------------------------------------------------
	public static string ShutDown()
	{
		int result;

		// The Java object is dropped only on success; after a negative reply m_objLibad stays set
		// and ShutDown can be called again.
		if (m_isART) {
			result =
				SdUtil.str2int(m_objLibad.Call<string>("ShutDown"));
			
			if (result < 0) {
				return ("ShutDown Error");
			}
			m_objLibad = null;
			return string.Empty;
		}

		IntPtr ptr = JNI.CallObjectMethod(m_libadJavaClass,	m_ptrShutDown);

		result = SdUtil.str2int(ptr2str(ptr));
		
		if (result < 0) {
			return ("ShutDown Error");
		}
		return (string.Empty);
	}
	
	//-------------------------------------------------
	//	データセット
	//-------------------------------------------------
	public static string SetDataRootFolder(string dataPath)
	{
		int result;

		if (m_isART) {
			UnityEngine.Debug.LogWarning("SetDataRootFolder");
			
			result =
				SdUtil.str2int(m_objLibad.Call<string>("SetDataRootFolder", dataPath));
			
			if (result < 0) {
				return ("SetDataRootFolder Error");
			}
			return string.Empty;
		}

		IntPtr ptr = JNI.CallObjectMethod(m_libadJavaClass, m_ptrSetDataRootFolder, str2ptr(dataPath));

		result = SdUtil.str2int(ptr2str(ptr));
		
		if (result < 0) {
			return ("SetDataRootFolder Error");
		}
		return (string.Empty);
	}
	
	//-------------------------------------------------
	//	アップデート
	//-------------------------------------------------
	public static void Update()
	{
		if (m_isART) {
			m_objLibad.Call<string>("Update");
			return;
		}

		// The reply is not read, so only its local reference is deleted.
		IntPtr ptr = JNI.CallObjectMethod(m_libadJavaClass, m_ptrUpdate);
		JNI.DeleteLocalRef(ptr);
	}
	
	//-------------------------------------------------
	//	サスペンド
	//-------------------------------------------------
	public static void Suspend()
	{
		if (m_isART) {
			m_objLibad.Call<string>("Suspend");
			return;
		}

		JNI.CallObjectMethod(m_libadJavaClass, m_ptrSuspend );
	}
	
	//-------------------------------------------------
	//	リジューム
	//-------------------------------------------------
	public static void Resume()
	{
		if (m_isART) {
			m_objLibad.Call<string>("Resume");
			return;
		}

		JNI.CallObjectMethod(m_libadJavaClass, m_ptrResume);
	}
	
	//-------------------------------------------------
	//	再生：ストップ
	//-------------------------------------------------
	public static string Stop(int ch)
	{
		int result;

		// Stop returns an empty string on both paths, whatever the engine replies, so callers
		// cannot detect a failed stop from it.
		if (m_isART) {
			result =
				SdUtil.str2int(m_objLibad.Call<string>("SdStop", ch));
			return string.Empty;
		}

		IntPtr ptr = JNI.CallObjectMethod(m_libadJavaClass, m_ptrStop, new IntPtr(ch));

		result = SdUtil.str2int(ptr2str(ptr));
		
		if (result < 0) {
			return (string.Empty);
		}
		return (string.Empty);
	}
	
	//-------------------------------------------------
	//	再生：エフェクト
	//-------------------------------------------------
	public static string Play (int ch, string sndName, int vol)
	{
		int result;

		if (m_isART) {
			// The volume is cached before the name is checked. For example, after Play(ch, name,
			// 64), SetVolume(ch, 64) returns -1 without calling the engine, even if Play failed.
			m_chParam[ch].vol = vol;
			
			result = 0;
			if (string.IsNullOrEmpty(sndName)) {
				return ("can't play.");
			}
			result =
				SdUtil.str2int(m_objLibad.Call<string>("SdPlay", ch, sndName, vol, -1));
			
			if (result < 0) {
				return ("Error:Can not Play.");
			}
			return (string.Empty);
		}

		m_chParam[ch].vol = vol;
		
		IntPtr ptr;
		result = 0;

		IntPtr wkSt = str2ptr(sndName);
		if (wkSt.Equals(null)) {
			return ("can't play.");
		}

		ptr = JNI.CallObjectMethod(m_libadJavaClass, m_ptrPlay,
				new IntPtr(ch), wkSt, new IntPtr(vol), new IntPtr(-1));
		// The Java name string is released once SdPlay returns.
		str2ptrRelease(wkSt);

		result = SdUtil.str2int(ptr2str(ptr));
		if (result < 0) {
			return ("Error:Can not Play.");
		}
		return (string.Empty);
	}
	
	//-------------------------------------------------
	//	ポーズ
	//-------------------------------------------------
	public static int PauseOn(int ch)
	{
		int ret;

		if (m_isART) {
			// The engine's reply is returned as parsed, with no check of its sign.
			ret = SdUtil.str2int(m_objLibad.Call<string>("SdPauseOn", ch));
			return ret;
		}

		IntPtr ptr = JNI.CallObjectMethod(m_libadJavaClass, m_ptrPauseOn, new IntPtr(ch));
		ret = SdUtil.str2int(ptr2str(ptr));
		return ret;
	}
	
	//-------------------------------------------------
	//	ポーズリリース
	//-------------------------------------------------
	public static int PauseOff(int ch)
	{
		int ret;

		if (m_isART) {
			ret = SdUtil.str2int(m_objLibad.Call<string>("SdPauseOff", ch));
			return ret;
		}

		IntPtr ptr = JNI.CallObjectMethod(m_libadJavaClass, m_ptrPauseOff, new IntPtr(ch));
		ret = SdUtil.str2int(ptr2str(ptr));
		return ret;
	}
	
	//-------------------------------------------------
	//	ボリューム変更
	//-------------------------------------------------
	public static int SetVolume(int ch, int vol)
	{
		int ret;

		if (m_isART) {
			// A positive volume equal to the cached one returns -1 without calling the engine. The
			// check uses the unclamped value: with 127 cached, a request of 200 is not equal, so
			// it is clamped and sent again each time.
			if ((vol > 0) && (m_chParam[ch].vol == vol)) {
				return -1;
			}
			// Clamps to 0..127 before caching and sending; for example, 200 becomes 127 and -5
			// becomes 0.
			if (vol < 0) {
				vol = 0;
			} else if (vol > 127) {
				vol = 127;
			}
			m_chParam[ch].vol = vol;
			ret = SdUtil.str2int(m_objLibad.Call<string>("SdVolume", ch, vol));
			return ret;
		}


		// Same skip and clamp rules as the ART branch.
		if ((vol > 0) && (m_chParam[ch].vol == vol)) {
			return -1;
		}

		if (vol < 0) {
			vol = 0;
		} else if (vol > 127) {
			vol = 127;
		}

		m_chParam[ch].vol = vol;

		IntPtr ptr = JNI.CallObjectMethod(m_libadJavaClass, m_ptrVolume, new IntPtr(ch), new IntPtr(vol));
		ret = SdUtil.str2int(ptr2str(ptr));
		return ret;
	}
	
	//-------------------------------------------------
	//	再生状態取得
	//-------------------------------------------------
	public static int GetPlayStat(int ch)
	{
		int ret;

		if (m_isART) {
			ret = SdUtil.str2int(m_objLibad.Call<string>("SdGetPlayStat", ch));
			return ret;
		}

		IntPtr ptr = JNI.CallObjectMethod(m_libadJavaClass, m_ptrGetPlayStat, new IntPtr(ch));
		ret = SdUtil.str2int(ptr2str(ptr));
		return ret;
	}

	//-------------------------------------------------
	//	アクティブかどうか
	//-------------------------------------------------
	public static bool IsActive(int ch)
	{
		// Every state from STOPPING to PAUSE counts as active. STOPPED, and any value outside 0..4
		// such as a negative reply, gives false.
		switch (GetPlayStat(ch)) {
		case STOPPED:	return (false);
		case STOPPING:	return (true);
		case ENTRY:		return (true);
		case PLAYING:	return (true);
		case PAUSE:		return (true);
		default:		break;
		}
		return (false);
	}
	
	//-------------------------------------------------
	//	再生中かどうか
	//-------------------------------------------------
	public static bool IsPlaying(int ch)
	{
		// Unlike IsActive, STOPPING counts as not playing, while ENTRY and PAUSE still count as
		// playing.
		switch (GetPlayStat(ch)) {
		case STOPPED:	return (false);
		case STOPPING:	return (false);
		case ENTRY:		return (true);
		case PLAYING:	return (true);
		case PAUSE:		return (true);
		default:		break;
		}
		return (false);
	}
	
	//-------------------------------------------------
	//	ポーズ中かどうか
	//-------------------------------------------------
	public static bool IsPausing(int ch)
	{
		// Only PAUSE gives true.
		switch (GetPlayStat(ch)) {
		case STOPPED:	return (false);
		case STOPPING:	return (false);
		case ENTRY:		return (false);
		case PLAYING:	return (false);
		case PAUSE:		return (true);
		default:		break;
		}
		return (false);
	}
	
	//-------------------------------------------------
	//	ボリューム数取得
	//-------------------------------------------------
	public static int GetVolume(int ch)
	{
		int ret;

		if (m_isART) {
			// The volume is asked from the engine, not taken from the m_chParam cache.
			ret = SdUtil.str2int(m_objLibad.Call<string>("SdGetVolume", ch));
			return ret;
		}

		IntPtr ptr = JNI.CallObjectMethod(m_libadJavaClass, m_ptrGetVolume, new IntPtr(ch));
		ret = SdUtil.str2int(ptr2str(ptr));
		return ret;
	}

	//-------------------------------------------------
	//	ループ設定
	//-------------------------------------------------
	public static int SetLoop(int ch, int loopS, int loopE)
	{
		// Returns 0 on both paths without reading the engine's reply.
		if (m_isART) {
			m_objLibad.Call<string>("SdSetLoop", ch, loopS, loopE);
			return 0;
		}

		JNI.CallObjectMethod(m_libadJavaClass, m_ptrSetLoop, new IntPtr(ch), new IntPtr(loopS), new IntPtr(loopE));
		return 0;
	}
	

	//-------------------------------------------------
	//	ポインタ変換
	//-------------------------------------------------
	#region ptr

	private static void str2ptrRelease(IntPtr ptr)
	{
		if (ptr.Equals(null)) {
			_logD ("str2ptrRelease : ptr is null");
			return;
		}
		
		// Deletes the local reference made by str2ptr, so the pointer must not be used afterwards.
		JNI.DeleteLocalRef(ptr);
	}

	private static IntPtr str2ptr(string str)
	{
		// The text passes through an unmanaged ANSI copy, which is freed at once; NewStringUTF
		// then builds the Java string from the managed copy.
		IntPtr wkAA = Marshal.StringToHGlobalAnsi(str);
		string ss = Marshal.PtrToStringAnsi(wkAA);
		Marshal.FreeHGlobal(wkAA);

		IntPtr wkBB = JNI.NewStringUTF(ss);
		
		if (wkBB.Equals(null)) {
			_logD("str2ptr:NewStringUTF:null");
		}

		return wkBB;
	}

	private static string ptr2str( IntPtr ptr )
	{
		// Copies the Java string's UTF chars into a managed string, then releases the chars and
		// deletes the local reference. Each returned pointer is therefore consumed here and must
		// not be passed in twice.
		IntPtr uStr = JNI.GetStringUTFChars( ptr, 0 );
		string aStr = Marshal.PtrToStringAnsi( uStr );
		JNI.ReleaseStringUTFChars( ptr, uStr );
		JNI.DeleteLocalRef( ptr );

		return( aStr );
	}
	#endregion
	
	//-------------------------------------------------
	//	Debug
	//-------------------------------------------------
	public static void _logD(string str)
	{
	}
	
}
