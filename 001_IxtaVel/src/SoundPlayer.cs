/*
 * Manages a fixed pool of 23 SoundBank slots in contiguous ranges: effects 0–15, music 16–17,
 * voices 18–21 and ambient 22. PlaySe, PlayBgm, PlayVoice and PlayEnv alias the label, start a
 * bank and return a handle. The handle's high nibble is the category value and its low nibble is
 * the slot within that category; getIndex turns it back into a bank index for the per-handle
 * calls. Update pumps the plugin, lets each bank release itself when finished, and advances the
 * music queue when its track is no longer active. Per-category volumes are kept here and pushed
 * into the banks of that range.
 */
using UnityEngine;

using System;
using System.IO;
using System.Text;
using System.Collections.Generic;



public class SoundPlayer : MonoBehaviour {
	const int SE_MAX = 16;
	const int BGM_MAX = 2;
	const int VOICE_MAX = 4;
	const int ENV_MAX = 1;

	const int BANK_NUM = (SE_MAX + BGM_MAX + VOICE_MAX + ENV_MAX);
	int nBgmBank;
	SoundBank[] bank;
	int nVoiceHandle;

	float[] m_fCategoryVolume;
	int m_bgmQueueHandle;
	bool m_isPlayingQueue;

	InformationBar m_infobar;

	Dictionary<uint,string> m_dicAlias;

	/// <summary>
	/// Looks the bar up by object name once and caches it; OnLevelWasLoaded clears the cache so the
	/// next call searches the new scene. Returns null when no such object exists.
	/// </summary>
	InformationBar InfoBar(){
		if( m_infobar == null ){
			GameObject goInformationBar = GameObject.Find( "InformationBar" );
			if( goInformationBar ){
				m_infobar = goInformationBar.GetComponent<InformationBar>();
			}
		}
		if( m_infobar != null ){
			return m_infobar;
		}
		return null;
	}

	string LabelAlias( string oldLabel ){
		string newLabel = string.Empty;

		// Labels are matched by their StringCRC value reinterpreted as uint; a label with no entry
		// is returned unchanged.
		if( m_dicAlias.TryGetValue( unchecked( (uint)StringCRC.Calc(oldLabel) ), out newLabel ) ){
			return newLabel;
		}
		return oldLabel;
	}

	/// <summary>
	/// Expected layout: a uint that is read but not used, a uint entry count, then for each entry a
	/// uint key, a one-byte length and that many UTF-8 bytes. Any read error or duplicate key is
	/// logged and ends parsing, keeping the entries added so far; null data leaves the table empty.
	/// </summary>
	public void SetLabelAliasList( byte[] data ){
		m_dicAlias.Clear();

		if( data == null ){
			return;
		}

		MemoryStream ms = new MemoryStream( data );
		BinaryReader br = new BinaryReader( ms );

		try{
			uint ver = br.ReadUInt32();

			uint num = br.ReadUInt32();
			for( uint i = 0; i < num; ++i ){
				uint key = br.ReadUInt32();
				byte len = br.ReadByte();
				byte[] sword = br.ReadBytes( len );
				string newLabel = Encoding.UTF8.GetString(sword);
				m_dicAlias.Add( key , newLabel );
			}
		}
		catch( Exception e ){
			DebugUtil.LogError( e.Message );
		}

		br.Close();
		ms.Close();
	}

	void Awake () {
		InitPlugin();

		bank = new SoundBank[BANK_NUM];
		for (int i = 0; i < BANK_NUM; ++i)
		{
			bank[i] = new SoundBank();
		}

		nBgmBank	= 0;
		nVoiceHandle = -1;

		// One volume per category, indexed by the category's int value; SoundCategory.MAX is
		// rejected by the accessors before indexing.
		m_fCategoryVolume = new float[4];
		for( int i = 0; i < 4; ++i ){
			m_fCategoryVolume[i] = 1.0f;
		}

		m_dicAlias = new Dictionary<uint,string>();
	}

	public static void InitPlugin(){
		if( soundPlugin.isUsePlugin() ){
			TextAsset slist = (TextAsset)Resources.Load("SoundList");
			IAS.Init( Application.persistentDataPath, slist.bytes );
			Resources.UnloadAsset( slist );
		}
	}

	void OnLevelWasLoaded(int level)
	{
		m_infobar = null;
	}

	void Start() { }

	void Update () {
		// サウンド再生の更新
		if( soundPlugin.isUsePlugin() ){
			IAS.Update();
		}

		for (int i = 0; i < BANK_NUM; ++i)
		{
			bank[i].UpdateSerial();
		}

		// Queue mode advances when the queued handle is inactive; a handle of -1 counts as
		// inactive, so the next entry starts on this frame.
		if( m_isPlayingQueue && !IsActive(m_bgmQueueHandle) ){
			BGMQueue.BgmInfo bgminfo = BGMQueue.GetNextInfo();

			if( bgminfo != null ){
				m_bgmQueueHandle = PlayQueuedBgm( bgminfo );
			}
		}
	}

	#region 再生

	void OnApplicationPause(bool bPause){
		if( soundPlugin.isUsePlugin() ){
			if (bPause) {
				IAS.Suspend ();
			} else {
				IAS.Resume ();
			}
		}
	}

	void OnApplicationQuit()
	{
		IAS.ShutDown();
	}

	public void InitList( byte[] data )
	{
		if (data != null) {
			if( soundPlugin.isUsePlugin() ){
				IAS.UpdateSoundList(data);
			}
		}
	}
	//#ブリッジ#


	public void SetVolume(int snd_id, float vol)
	{
		if (snd_id < 0) return;

		int index = getIndex(snd_id);

		// ポインタのNullチェックはきちんとしないといけないが
		// 	効率のこともあるので、一応ガードだけ
		if (index >= 0)
		{
			bank[index].SetVolume( vol );
		}
	}

	public float GetVolume(int snd_id)
	{
		if (snd_id < 0) return 0.0f;

		int index = getIndex(snd_id);

		// ポインタのNullチェックはきちんとしないといけないが
		// 	効率のこともあるので、一応ガードだけ
		if (index >= 0)
		{
			return bank[index].GetVolume();
		}
		return 0.0f;
	}

    public void SetCategoryVolume( SoundCategory category, float vol, bool bUpdate = true ){
		// Clamps to 0–1, stores the value, then updates only the banks in that category's range.
		if (category == SoundCategory.MAX) return;

		m_fCategoryVolume[(int)category] = Mathf.Clamp( vol, 0.0f, 1.0f );
		
		switch( category )
		{
		case SoundCategory.SE:
		for (int i = 0; i < SE_MAX; i++) {
			bank[i].SetCategoryVolume( m_fCategoryVolume[(int)category], bUpdate );
		}
		break;
		case SoundCategory.ENV:
		for (int i = 0; i < ENV_MAX; i++) {
			bank[BANK_NUM - ENV_MAX + i].SetCategoryVolume( m_fCategoryVolume[(int)category], bUpdate );
		}
		break;
		case SoundCategory.BGM:
		for (int i = 0; i < BGM_MAX; i++) {
			bank[SE_MAX + i].SetCategoryVolume( m_fCategoryVolume[(int)category], bUpdate );
		}
		break;
		case SoundCategory.VOICE:
		for (int i = 0; i < VOICE_MAX; i++) {
			bank[SE_MAX + BGM_MAX + i].SetCategoryVolume( m_fCategoryVolume[(int)category], bUpdate );
		}
		break;
		}
	}

    public float GetCategoryVolume( SoundCategory category ){
		if (category == SoundCategory.MAX) return 0.0f;

		return m_fCategoryVolume[(int)category];
	}

	public void Stop(int snd_id, float fade = 0.0f)
	{
		if (snd_id < 0) return;

        int index = getIndex(snd_id);

        if (index >= 0)
        {
            bank[index].Stop(fade);
        }

		// Clears the remembered voice so the next PlayVoice does not stop this handle again.
		if (nVoiceHandle == snd_id) nVoiceHandle = -1;
	}

	#region 一時停止系
	public void Pause(int snd_id, bool enable)
	{
		if (snd_id < 0) return;

		int index = getIndex(snd_id);

		if (index >= 0)
		{
			bank[index].Pause(enable);
		}
	}

	public bool IsPaused(int snd_id)
	{
		if (snd_id < 0) return false;

		int index = getIndex(snd_id);

		return index >= 0 && bank[index].IsPaused();
	}
	#endregion

	public bool IsPlaying(int snd_id)
	{
		if (snd_id < 0) return false;

		int index = getIndex(snd_id);

		return index >= 0 && bank[index].IsPlaying();
	}
	public bool IsActive(int snd_id)
	{
		if (snd_id < 0) return false;

		int index = getIndex(snd_id);

		return index >= 0 && bank[index].IsActive();
	}

	public void StopAll(){
		// 全カテゴリ終了
		for (int i = 0; i < BANK_NUM; ++i){
			bank[i].Stop();
		}
	}

	public int PlaySe(string label, float fade = 0.0f)
	{
		label = LabelAlias(label);
		for (int i = 0; i < SE_MAX; ++i)
		{
			// Takes the first idle effect slot and returns its index 0–15 as the handle; returns
			// -1 when no slot is idle or every Play attempt fails.
			if (!bank[i].isBusy && bank[i].Play(label, SoundCategory.SE, 1.0f, 0.0f, false))
			{
                bank[i].soundObj.transform.parent = this.gameObject.transform;
                return i;
			}
		}
		DebugUtil.Log("can't Play : " + label + " ... all bank busy");

		return -1;
	}

	public void StopAllSe(float fade = 0.0f){
		for (int i = 0; i < SE_MAX; ++i)
		{
			bank[i].Stop( fade );
		}
	}


	/// <summary>
	/// The two music banks alternate: nBgmBank is the one to start next and 1 - nBgmBank the one
	/// now playing. Example with nBgmBank 0: the track starts in bank 16 and returns 0x20, and
	/// nBgmBank becomes 1. The next call fades bank 16 out while it starts bank 17 and returns
	/// 0x21. Calling this directly also leaves queue mode.
	/// </summary>
	public int PlayBgm(string label, float fade=0.0f, bool bLoop=true)
	{
		int handle = -1;
		m_isPlayingQueue = false;

		if( UserData.GetBGMOnOff() == false ){
			return handle;
		}

		label = LabelAlias(label);
		// Requesting the label that is already playing returns the current handle without
		// restarting it.
		if (!bank[SE_MAX+(1-nBgmBank)].IsStop() && (label == bank[SE_MAX+(1-nBgmBank)].Label)) {
			handle = 0x20 | (1-nBgmBank);
			return handle;
		}
		bank[SE_MAX+(1-nBgmBank)].Stop(fade);			// BGM bank の 今の逆のを強制ストップ
		if (bank[SE_MAX+nBgmBank].Play(label, SoundCategory.BGM, 1.0f, fade,bLoop))
		{
			handle = 0x20 | nBgmBank;
			bank[SE_MAX+nBgmBank].soundObj.transform.parent = this.gameObject.transform;
			nBgmBank = 1 - nBgmBank;
		}
		return handle;
	}

	/// <summary>
	/// Replays the label of the most recently started music bank in the other bank, using the same
	/// alternation as PlayBgm but without aliasing.
	/// </summary>
	public int RestartBgm(float fade = 0.0f, bool bLoop = true){
		int handle = -1;

		m_isPlayingQueue = false;

		string label = bank[SE_MAX+(1-nBgmBank)].Label;
		bank[SE_MAX+(1-nBgmBank)].Stop(fade);			// BGM bank の 今の逆のを強制ストップ
		if (bank[SE_MAX+nBgmBank].Play(label, SoundCategory.BGM, 1.0f, fade,bLoop))
		{
			handle = 0x20 | nBgmBank;
			bank[SE_MAX+nBgmBank].soundObj.transform.parent = this.gameObject.transform;
			nBgmBank = 1 - nBgmBank;
		}
		return handle;
	}

	private int PlayQueuedBgm( BGMQueue.BgmInfo info ){

		if( info == null ){
			DebugUtil.LogError("PlayQueuedBgm:BgmInfo is null");
			return -1;
		}

		if( !string.IsNullOrEmpty( info.label ) ){
			// Queued tracks play without looping so they end and Update can move to the next
			// entry; queue mode is set after PlayBgm, which clears it.
			int handle = PlayBgm( info.label, 0.0f, false );
			m_isPlayingQueue = true;

			SetTelop( info.id );
			return handle;
		}

		return -1;
	}

	void SetTelop( int bgmId ){
		// The telop is text resource 12 followed by the track name, and it is shown only when the
		// bar exists and the name is non-empty.
		if( InfoBar() ){
			string strBgmName = RestaurantWork.Instance.GetBGMName(bgmId);
			if( !string.IsNullOrEmpty( strBgmName ) ){
				string strTelop = TextResource.GetText(12) + strBgmName;
				InfoBar().SetBGMTelop( strTelop, Color.green);
			}
		}
	}

    public void StopBgm(float fade = 0.0f){
		m_isPlayingQueue = false;

		for (int i = 0; i < BGM_MAX; ++i)
        {
            bank[SE_MAX+i].Stop( fade );
        }
    }

    public void SetBgmVolume(float vol = 1.0f)
    {
        for (int i = 0; i < BGM_MAX; ++i)
        {
            bank[SE_MAX+i].SetVolume(vol);
        }
    }


	public int PlayVoice(string label)
	{
		int handle = -1;

		// Only one voice is tracked: the previous one is stopped at once before a new slot is
		// searched.
		Stop( nVoiceHandle, 0 );

		label = LabelAlias(label);
		for (int i = 0; i < VOICE_MAX; ++i)
		{
			if (!bank[SE_MAX+BGM_MAX+i].isBusy && bank[SE_MAX+BGM_MAX+i].Play(label, SoundCategory.VOICE, 1.0f, 0.0f, false))
			{
                // Voice handles are 0x30 plus the slot, e.g. slot 2 gives 0x32, which getIndex
                // maps through the VOICE case to bank 20.
                handle = 0x30 | i;
				nVoiceHandle = handle;
                bank[SE_MAX+BGM_MAX+i].soundObj.transform.parent = this.gameObject.transform;
                break;
			}
		}
		return handle;
	}

	public void StopVoice(){
		for (int i = 0; i < VOICE_MAX; ++i)
		{
			bank[SE_MAX+BGM_MAX+i].Stop();
		}
	}

	public void SetVoiceVolume(float vol = 1.0f)
	{
		for (int i = 0; i < VOICE_MAX; ++i)
		{
			bank[SE_MAX+BGM_MAX+i].SetVolume(vol);
		}
	}

	public int PlayEnv(string label, float fade=0.0f)
	{
		int handle = -1;

		StopEnv(0.0f);

		label = LabelAlias(label);
		if (bank[BANK_NUM-ENV_MAX].Play(label, SoundCategory.ENV, 1.0f, fade,true))
		{
			// The ambient handle is 16 (0x10): high nibble 1 and low nibble 0, which the ENV case
			// maps to bank 22.
			handle = SE_MAX;
            bank[BANK_NUM-ENV_MAX].soundObj.transform.parent = this.gameObject.transform;
		}
		return handle;
	}
    public void StopEnv(float fade = 0.0f){
        for (int i = 0; i < ENV_MAX; ++i)
        {
            bank[BANK_NUM - ENV_MAX + i].Stop( fade );
        }
    }

	public void SetEnvVolume(float vol = 1.0f)
	{
		for (int i = 0; i < ENV_MAX; ++i)
		{
			bank[BANK_NUM-ENV_MAX+i].SetVolume(vol);
		}
	}

	#endregion

	#region idからカテゴリを割り出す

	SoundCategory getCategory(int snd_id)
	{
		// The category is bits 4–7 of the handle, e.g. 0x21 gives value 2.
		return (SoundCategory)((snd_id & 0xf0) >> 4);
	}

	/// <summary>
	/// Adds the low-nibble slot to the first bank of the category's range; an unrecognised category
	/// gives -1, which every caller checks before touching the array.
	/// </summary>
	int getIndex(int snd_id)
	{
		SoundCategory category = getCategory(snd_id);

		switch (category)
		{
		case SoundCategory.SE: return (snd_id & 0x0f);
		case SoundCategory.BGM: return (snd_id & 0x0f) + SE_MAX;
		case SoundCategory.VOICE: return (snd_id & 0x0f) + SE_MAX + BGM_MAX;
		case SoundCategory.ENV: return (snd_id & 0x0f) + SE_MAX + BGM_MAX + VOICE_MAX;
		}

		return -1;
	}

	public void ClearBgmQueue(){
		StopBgmQueue();
		BGMQueue.Clear();
	}
	public void AddBgmQueue( int id, string label ){
		BGMQueue.Add( id, label );
	}
	public void InsertBgmQueue( int id, string label, int pos=0){
		BGMQueue.Insert( id, label, pos);
	}
	/// <summary>
	/// With one entry the track loops and queue mode stays off; with more, queued playback without
	/// looping starts and Update advances it. Does nothing while music is switched off in user
	/// settings.
	/// </summary>
	public void PlayBgmQueue( bool bShuffle = true ){
		if( UserData.GetBGMOnOff() == false ){
			return;
		}

		if( bShuffle ){
			BGMQueue.Shuffle();
		}

		BGMQueue.BgmInfo info = BGMQueue.GetInfo();

		if( info != null ){
			if( BGMQueue.Count > 1 ){
				m_bgmQueueHandle = PlayQueuedBgm( info );
			}else{
				PlayBgm( info.label, 0.0f, true );
				SetTelop( info.id );
			}
		}
	}

	public void StopBgmQueue( float fade = 0.0f ){
		StopBgm(fade);
		m_bgmQueueHandle = -1;
	}

	public string GetCurrentLabelFromBgmQueue(){
		return BGMQueue.GetLabel();
	}
	public int GetCurrentIdFromBgmQueue(){
		return BGMQueue.GetId();
	}


	#endregion
}
