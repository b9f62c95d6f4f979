using UnityEngine;
using System;
using System.IO;
using System.Text;
using live2d;
using live2d.framework;

public static class libsd
{
	// definitions
	const int _durationCancelTime		= 6;	// in updates (* increment by libsd.Update())
	const int _nGroup					= 16;	// 16groups(max) : 0,1,...,15
	const int _nVoice					= 8;	// 8voices(max)  : 0,1,...,7
	const int _duckingInTime			= 667;	// ducking in time (ms)
	const int _duckingOutTime			= 2000;	// ducking out time (ms)
	const int _duckPrioLow				= 127;	// value to take most quiet ducking priority.


	// members(statics)
	static bool m_Init = false;						//< do not initialize yet
	static string m_dataPath = string.Empty;		// max Length : 255

	static PortInf[] m_portInf;						//< port info : port types are just for reference. 
	static SndGroup[] m_sndGroup;					//< sndGroup list
	static int m_nSndGroup;							//< num of sndGroup

	static SndItem[] m_sndItem;						//< sndItem list
	static int m_nSndItem;							//< num of sndItem

	static int m_nextPort;							//< reserve free port
	static int m_cUpdate;							//< count Update() called


	// initialize
	public static string Init(string dataPath, byte[] SoundList)
	{
		if(m_Init){								// have already inited.
			return "already  initialized the sound system.";
		}

		// set members
		m_dataPath = dataPath;
		_logD("dataPath:"+m_dataPath);

		m_portInf  = new PortInf[_nVoice];																//< port info  : port cleard by reset()
		for(int port=_nVoice-1; port>=0; port--){
			m_portInf[port].reset(port);
		}

		m_sndGroup = new SndGroup[_nGroup];												//< sndGroup list : group cleard by reset()
		for(int grp=_nGroup-1; grp>=0; grp--){
			m_sndGroup[grp].reset(grp);
		}

		analyzeSoundList(SoundList);

		// initialize implements
		libadR.Init(m_dataPath, _nVoice);

		// clear
		m_cUpdate = 0;

		// set flag
		m_Init = true;										// did initialize.

		return string.Empty;
	}

	// shutdown
	public static string ShutDown()
	{
		if(m_Init){								// have already inited.
			libadR.ShutDown();
			m_Init = false;
		}

		return string.Empty;
	}

	// update
	public static string Update()
	{
		if(!m_Init){							// do not initialize yet.
			return "do not initialize the sound system yet.";
		}

		m_cUpdate ++;

		// update native
		libadR.Update();

		// ducking
		int actMinPrio = _duckPrioLow + 1;
		for(int port=_nVoice-1; port>=0; port--){										// each port
			if(m_portInf[port].getIdxSndItem() < 0){									//< not using
				continue;
			}

			// A port whose native channel has finished is released here, so it stops counting
			// toward ducking and can be reused.
			if(!IsPortActive(port)){													//< not playing
				m_portInf[port].reset(-1);
				continue;
			}

			int thisPrio = m_portInf[port].getDuckPrio();

			if(actMinPrio > thisPrio){
				actMinPrio = thisPrio;
			}
		}
		// Group 0 is skipped, so it is never ducked. A group is attenuated only while some active
		// port carries a lower duck priority than the group's own; otherwise it recovers to full
		// (127).
		for(int grp=m_nSndGroup-1; grp>0; grp--){										// each group(0:no duck)
			if(actMinPrio < m_sndGroup[grp].getDuckPrio()){
				m_sndGroup[grp].setDuckVol(m_sndGroup[grp].getDuckRatio(), _duckingInTime);		// attenuation
			}else{
				m_sndGroup[grp].setDuckVol(_duckPrioLow, _duckingOutTime);							// recovery
			}
		}

		// each port
		for(int port=_nVoice-1; port>=0; port--){										// each port
			if(m_portInf[port].getIdxSndItem() < 0){									//< not using
				continue;
			}

			if(m_portInf[port].isFadeExec()){											//< fade update
				int fadeVolume = m_portInf[port].getFade();
				m_portInf[port].setVolume(fadeVolume);
			}else if(m_portInf[port].isFade2Stop()){									//< fade to stop.
				portStop(port);
			}
			SetExpress(port);															//< set express(update volume)
		}

		return string.Empty;
	}

	// suspend
	public static string Suspend()
	{
		libadR.Suspend();

		return string.Empty;
	}

	// resume
	public static string Resume()
	{
		libadR.Resume();

		return string.Empty;
	}

	// play
	public static string Play(int ctlCh, string sndName, int vol, int fadetime, bool disableLoop)
	{
		string ret = sndName;

		// check sndName
		int idx = getSndName2Index(sndName);
		if(idx < 0){								// not found.
			return string.Empty;
		}

		// decide target port
		int tgPort   = getFreePort(idx, ctlCh);

		// already playing ? : check this sound
		int prevPort = findPort_SndItem(idx);
		int grpNo = m_sndItem[idx].getGroup();

		if(prevPort >= 0){							// found.
			// A repeat of the same sound within 6 updates of its last start is ignored, which
			// stops rapid re-triggering.
			if((m_cUpdate - m_portInf[prevPort].getTiming()) <= _durationCancelTime){
				_logD("duration cancel");
				return string.Empty;				// cancel, because in duration of this sound.
			}
			// Any non-zero first priority means the sound is not restarted while an earlier
			// instance is still playing.
			if(m_sndItem[idx].getFirstPrio() != 0){	// (now, first sound ?)
				return string.Empty;				// do not play because this is not first.
			}
			if(m_sndItem[idx].getPoly() == 1){		// this sound is monophonic.
				_logD("play->stop"+prevPort+"/"+m_portInf[prevPort].getCtlCh());
				portStop(prevPort);					// next play is on there.

				// The port freed by stopping the previous instance is reused only when no port was
				// chosen earlier.
				if(tgPort < 0){
					tgPort = prevPort;
				}
			}
		}

		// already playing ? : monophonic sound in same group
		if(m_sndGroup[grpNo].getPoly() == 1){					// monophonic group.
			_logD("mono group:"+m_sndItem[idx].getSndName());
			prevPort = findPort_SndGroup(grpNo);
			if(prevPort >= 0){								// found !!
				portStop(prevPort);							// next play is on there.
				if(tgPort < 0){
					tgPort = prevPort;
				}
			}
		}

		// do not move next port if did not play.
		if(tgPort < 0){
			return string.Empty;
		}

		_logD("play "+tgPort+"("+ctlCh+") : "+m_sndItem[idx].getSndName() + " disLoop:"+disableLoop+" nPoly:"+m_sndGroup[grpNo].getPoly() +"("+ grpNo +") : ");

		// play
		if(fadetime > 0){												// with fade
			// A fade-in starts the native voice at volume 0. Update() then raises it toward vol
			// through setVolume and SetExpress.
			ret = portPlay(tgPort, idx, ctlCh, 0, disableLoop);			// start from volume 0
			m_portInf[tgPort].setFade(vol, fadetime, false);			// set target volume.
		}else{															// without fade
			ret = portPlay(tgPort, idx, ctlCh, vol, disableLoop);		// play by native
			m_portInf[tgPort].setFade(vol, 0, false);					// reset fade
		}

		// update debug info.
		m_portInf[tgPort].setTiming(m_cUpdate);

		// log
		ret += " / " + idx + " / " + m_sndItem[idx].getVolume().ToString();

		// The built log string is discarded; callers always get an empty string.
		return string.Empty;
	}

	// stop
	public static string StopAll(int fadetime)
	{
		_logD("all stop");
		for(int port=_nVoice-1; port>=0; port--){						// each port
			if(m_portInf[port].getIdxSndItem() < 0){					//< not using
				continue;
			}
			if(fadetime > 0){											//< with fade	
				m_portInf[port].setFade(0, fadetime, true);				//< to volume=0 & fade stop
			}else{														//< without fade
				portStop(port);
			}
		}

		return string.Empty;
	}

	// stop
	public static string Stop(int ctlCh, int fadetime)
	{
		int port = findPort_CtlCh(ctlCh);
		if(port < 0){													// not found
			_logD("stop : not found");
			return string.Empty;
		}
		_logD("stop"+port+"/"+ctlCh+"/"+m_portInf[port].getCtlCh());

		// A paused channel is stopped at once even when a fade time is given, since a fade needs
		// updates to progress.
		if(!IsPausing(ctlCh) && fadetime > 0){											// with fade
			m_portInf[port].setFade(0, fadetime, true);	//< to volume=0 & fade stop
		}else{																			// normal
			portStop(port);
		}
		return string.Empty;
	}

	// pause on
	public static string PauseOn(int ctlCh)
	{
		int port = findPort_CtlCh(ctlCh);
		if(port < 0){													// not found
			return string.Empty;
		}

		// Native channels are numbered from 1, so port n maps to channel n+1 throughout.
		libadR.PauseOn(port+1);

		return string.Empty;
	}
	
	// pause off
	public static string PauseOff(int ctlCh)
	{
		int port = findPort_CtlCh(ctlCh);
		if(port < 0){													// not found
			return string.Empty;
		}
	
		libadR.PauseOff(port+1);

		return string.Empty;
	}

	// control
	public static string SetVolume(int ctlCh, int vol, int fadetime)
	{
		int port = findPort_CtlCh(ctlCh);
		if(port < 0){													// not found
			return string.Empty;
		}

		// set volume
		m_portInf[port].setVolume(vol);									// native will be set on libsd.Update()

		return string.Empty;
	}

	// IsActive
	public static bool IsActive(int ctlCh)
	{
		int port = findPort_CtlCh(ctlCh);

		return IsPortActive(port);
	}

	// IsPlaying
	public static bool IsPlaying(int ctlCh)
	{
		int port = findPort_CtlCh(ctlCh);

		return IsPortPlaying(port);
	}

	// IsPausing
	public static bool IsPausing(int ctlCh)
	{
		int port = findPort_CtlCh(ctlCh);

		return IsPortPausing(port);
	}

	// get value
	public static int GetVolume(int ctlCh)
	{
		int port = findPort_CtlCh(ctlCh);
		if(port < 0){
			return 0;
		}
		return m_portInf[port].getVolume();
	}
	
	// get status
	public static int GetStatus(int ctlCh)
	{
		int port = findPort_CtlCh(ctlCh);
		if(port < 0){
			return 0;
		}
		return libadR.GetPlayStat(port+1);
	}

	// get
	public static int GetSndItem_No()						// got num of soundItem
	{
		return m_nSndItem;
	}

	public static string GetSndItem_SndPathFromRegNo(int idx)	// got Path of soundItem
	{
		for(int i=0; i<m_nSndItem; i++){
			if(idx == m_sndItem[i].getIdxRegist()){
				return m_sndItem[i].getSndPath();
			}
		}
		return string.Empty;
	}
	
	public static string GetSndItem_SndNameFromRegNo(int idx)	// got SndName of soundItem
	{
		for(int i=0; i<m_nSndItem; i++){
			if(idx == m_sndItem[i].getIdxRegist()){
				return m_sndItem[i].getSndName();
			}
		}
		return string.Empty;
	}

	public static int GetSndItem_Volume(string sndName)		// got Value of soundItem
	{
		int idx = getSndName2Index(sndName);
		if(idx < 0){
			return 0;
		}
		return m_sndItem[idx].getVolume();
	}

	public static string GetSndItem_SndHashStr(string sndName)	// get hash string
	{
		int idx = getSndName2Index(sndName);
		if(idx < 0){
			return string.Empty;
		}

		return getSndHashStr(idx);
	}

	public static string GetSndItem_SndExt(string sndName)	// get ext
	{
		int idx = getSndName2Index(sndName);
		if(idx < 0){
			return string.Empty;
		}

		return getSndExt(idx);
	}

	public static string GetSndItem_SndTitle(string sndName)	// get title
	{
		int idx = getSndName2Index(sndName);
		// getSndName2Index already returns -1 or an index below m_nSndItem, so the upper bound is
		// a second guard.
		if(idx < 0 || idx >= m_nSndItem){
			return string.Empty;
		}

		return m_sndItem[idx].getTitle();
	}

	public static int GetSndItem_UserValue(string sndName)	// get user value
	{
		int idx = getSndName2Index(sndName);
		if(idx < 0 || idx >= m_nSndItem){
			return 0;
		}

		return m_sndItem[idx].getUser();
	}

	public static string UpdateSoundList(byte[] SoundList)
	{
		string[] names = new string[_nVoice];
		if(m_portInf != null){
			for(int port=_nVoice-1; port>=0; port--){
				int idxSnd = m_portInf[port].getIdxSndItem();
				names[port] = (idxSnd >= 0) ? m_sndItem[idxSnd].getSndName() : null;
			}
		}

		analyzeSoundList(SoundList);

		if(m_portInf != null){
			for(int port=_nVoice-1; port>=0; port--){
				if(names[port] == null){
					continue;
				}
				int idxSnd = getSndName2Index(names[port]);
				if(idxSnd < 0){
					portStop(port);
				}else{
					m_portInf[port].setIdxSndItem(idxSnd);
				}
			}
		}

		return string.Empty;
	}

	//============================
	// private (statics)
	//============================
	static string SetExpress(int port)
	{
		int idxSnd = m_portInf[port].getIdxSndItem();
		if(idxSnd < 0){												// not using
			return string.Empty;
		}

		// calc current volume using express values
		int grp   = m_sndItem[idxSnd].getGroup();					// group no.
		// Volume scales linearly on the 0..127 range: item volume × group duck volume × port
		// volume, divided by 127 twice; e.g. 100 × 127 × 64 / 127 / 127 gives 50.
		int val = m_sndItem[idxSnd].getVolume() * m_sndGroup[grp].getDuckVol() * m_portInf[port].getVolume() / _duckPrioLow / _duckPrioLow;

		if(val == m_portInf[port].getAdVol()){						// no change
			return string.Empty;
		}

		m_portInf[port].setAdVol(val);								// for view

		// set express to library
		if(libadR.SetVolume(port + 1, val) < 0){					// over ch. no
			return "ch. over.";
		}

		return string.Empty;
	}

	static string portPlay(int port, int idx, int ctlCh, int vol, bool disableLoop)
	{
		if(port < 0 || port >= _nVoice){
			return "port over";
		}

		// Volume is scaled against the 127 maximum; e.g. an item volume of 100 at vol 127 gives
		// 100.
		int realvol = m_sndItem[idx].getVolume()*vol/_duckPrioLow;

		int grp = m_sndItem[idx].getGroup();

		// update port-Inf
		m_portInf[port].setIdxSndItem(idx);
		m_portInf[port].setCtlCh(ctlCh);
		m_portInf[port].setVolume(vol);
		m_portInf[port].setDuckPrio(m_sndGroup[grp].getDuckPrio());
		// play

		// hash
		string ss;
		string ext;
		string pp;

		// On mobile the file is looked up by the hex hash of "name.ext" under the data path, and
		// iOS also appends the extension. Windows passes the plain sound name.
		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android){	// on iOS or Android
			// full pathname
			ss = getSndHashStr(idx);
			ext = getSndExt(idx);
			pp = m_dataPath + ss;

			if(Application.platform == RuntimePlatform.IPhonePlayer){
				pp = pp + "." + ext;
			}

			if(!File.Exists(pp)){
				_logD("not found:" + pp + "(" + m_sndItem[idx].getSndName() + ")");
				return "not found:" + pp;
			}

		}else if(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor){		// on Windows
			// file name only
			ss = m_sndItem[idx].getSndName();
			ext = string.Empty;
		}else{
			return "unknown Platform";
		}

		string ret = libadR.Play(port + 1, ss, ext, realvol);

		int loopPos, loopEnd;
		// A negative loop position in the list, or disableLoop, sends loop -1/0 to the native
		// layer, which turns looping off.
		if(m_sndItem[idx].getLoopPos() < 0 || disableLoop){
			loopPos = -1;
			loopEnd = 0;
		}else{
			loopPos = m_sndItem[idx].getLoopPos();
			loopEnd = m_sndItem[idx].getLoopEnd();
		}
		ret += libadR.SetLoop(port+1, loopPos, loopEnd);

		return ret;
	}
	
	static string portStop(int port)
	{
		// Port info is cleared before the native stop, so the port counts as free even if the stop
		// reports an error.
		m_portInf[port].reset(-1);											// empty this port-info
		return libadR.Stop(port + 1);
	}

	static bool IsPortActive(int port)
	{
		if(port < 0){														// not found
			return false;
		}
		return libadR.IsActive(port + 1);
	}

	static bool IsPortPlaying(int port)
	{
		if(port < 0){														// not found
			return false;
		}
		return libadR.IsPlaying(port + 1);
	}

	static bool IsPortPausing(int port)
	{
		if(port < 0){														// not found
			return false;
		}
		return libadR.IsPausing(port + 1);
	}

	// voice port
	static int getFreePort(int idx, int ctlCh)
	{
		if(idx < 0){
			return -1;
		}

		int freePort = -1;
		int idxprio = m_sndItem[idx].getPriority();
		int tgPort  = -1;
		int tgPrio  = m_sndItem[idx].getPriority();

		for(int point=0; point<_nVoice; point++){								// each port
			// The search starts at the port after the last one handed out, round robin, to spread
			// sounds across voices.
			int port = point + m_nextPort;										// start pos is next port

			if(port >= _nVoice){												// over count
				port -= _nVoice;
			}

			if(m_portInf[port].getIdxSndItem() == -1){							// free
				freePort = port;		// found.
				break;
			}

			int actCtlCh = m_portInf[port].getCtlCh();
			int actprio = m_sndItem[ m_portInf[port].getIdxSndItem() ].getPriority();
			if(ctlCh == actCtlCh)
			{														// same control channel.
				// With the same control channel, the newest sound takes the port with the
				// numerically highest priority, which is the lowest (0 high ~ 3 low), ties
				// included.
				if(idxprio <= actprio){												// check priority.
					idxprio = actprio;
					freePort = port;
				}
			}
			else{
				// A port owned by another channel is taken only if its priority value is at least
				// that of the new sound, so higher-priority sounds are never pre-empted.
				if(tgPrio <= actprio){												// take over lowest priority
					tgPrio = actprio;
					tgPort = port;
				}
			}
		}

		if(freePort < 0){
			freePort = tgPort;
		}

		if(freePort >= 0){
			m_nextPort = freePort + 1;												// set to reserve next port
			if(m_nextPort >= _nVoice){
				m_nextPort = 0;
			}
		}

		return freePort;
	}

	// search methods
	static int findPort_CtlCh(int ctlCh)
	{
		// Searching from the highest port down, the first match wins if several ports share a
		// control channel.
		for(int port=_nVoice-1; port>=0; port--){
			if(m_portInf[port].getCtlCh() == ctlCh){
				return port;
			}
		}
		return -1;
	}

	static int findPort_SndItem(int idx)
	{
		int maxTimingTotal;
		int maxTimingPort;

		maxTimingTotal = -1;
		maxTimingPort = -1;
		// Of several ports playing the same item, the one started most recently is returned.
		for(int port=_nVoice-1; port>=0; port--){
			int timing = m_portInf[port].getTiming();

			if(m_portInf[port].getIdxSndItem() == idx && maxTimingTotal < timing){
				maxTimingTotal = timing;
				maxTimingPort = port;
			}
		}
		return maxTimingPort;
	}

	static int findPort_SndGroup(int grp)
	{
		for(int port=_nVoice-1; port>=0; port--){
			int idxSnd = m_portInf[port].getIdxSndItem();
			if(idxSnd < 0){											// not using
				continue;
			}

			if(grp == m_sndItem[idxSnd].getGroup()){
				return port;
			}
		}
		return -1;
	}

	// sndItem
	static string getSndExt(int idx)
	{
		if(idx < 0 || idx >= m_nSndItem){
			return string.Empty;
		}
		return m_sndItem[idx].getSndExt();
	}

	static string getSndHashStr(int idx)
	{
		if(idx < 0 || idx >= m_nSndItem){
			return string.Empty;
		}

		// Eight lower-case hex digits, zero padded; e.g. a hash of 0x1A2B gives "00001a2b".
		string hs = string.Format("{0,8:x8}", m_sndItem[idx].getSndFileHash());
		return hs;
	}

	// for search
	static int getSndName2Index(string sndName)
	{
		int Hash = crc32(sndName);
		SndItem targetItem = new SndItem();
		targetItem.setSndHash(Hash);
		// BinarySearch needs m_sndItem sorted by name hash, which analyzeSoundList does with
		// Array.Sort; SndItem must compare by that hash. Two names with the same CRC cannot be
		// told apart.
		int idx = Array.BinarySearch(m_sndItem, targetItem);

		if(idx >= 0){
			return idx;
		}

		return -1;
	}

	// analyze sound list
	static string analyzeSoundList(byte[] SoundList)
	{
		// read from binary data
		MemoryStream ms = new MemoryStream(SoundList);
		BinaryReader br = new BinaryReader(ms);

		// sound group
		m_nSndGroup = br.ReadByte();	// Read num of soud groups
		m_sndGroup = new SndGroup[m_nSndGroup];
		for(int grp=0; grp<m_nSndGroup; grp++){

			// Packed group word: bits 0-7 poly, 8-15 duck priority, 16-23 duck ratio.
			int group0 = br.ReadInt32();
			
			int val  = group0 & 0xFF;
			int prio = (group0 >>  8) & 0xFF;
			int duck = (group0 >> 16) & 0xFF;

			m_sndGroup[grp].reset(grp);
			m_sndGroup[grp].setPoly(val);
			m_sndGroup[grp].setDuckPrio(prio);
			m_sndGroup[grp].setDuckRatio(duck);
		}
		
		// Read num of soud items
		m_nSndItem = br.ReadInt32();
		m_sndItem = new SndItem[m_nSndItem];
		for(int idx=0; idx<m_nSndItem; idx++){
			m_sndItem[idx] = new SndItem();

			// Record layout: int32 packed item, int16 poly/first priority, int32 loop start, int32
			// loop end, int32 user value, byte-length name, byte-length extension, int32-length
			// title, all UTF-8.
			int item0 = br.ReadInt32();
			short item1 = br.ReadInt16();
			int loop0 = br.ReadInt32();
			int loop1 = br.ReadInt32();
			int user = br.ReadInt32();
			byte lenp = br.ReadByte();
			byte[] bytename = br.ReadBytes((int)lenp);
			string sndname = Encoding.UTF8.GetString(bytename, 0, (int)lenp);
			byte lene = br.ReadByte();
			byte[] byteext = br.ReadBytes((int)lene);
			string sndext = Encoding.UTF8.GetString(byteext, 0, (int)lene);
			int lents = br.ReadInt32();
			byte[] bytetitle = br.ReadBytes(lents);
			string sndtitle = Encoding.UTF8.GetString(bytetitle, 0, lents);
			
			// item0 bits: 0-7 volume, 8-15 group, 16-23 kind, 24-31 priority.
			int val  = item0 & 0xFF;
			int grp  = (item0 >>  8) & 0xFF;
			int kind = (item0 >> 16) & 0xFF;
			int prio = (item0 >> 24) & 0xFF;
			int poly = item1 & 0xFF;
			int firstprio = (item1 >> 8) & 0xFF;
			
			StringBuilder sb = new StringBuilder(sndname); 
			sb.Append(".");
			sb.Append(sndext);
			
			m_sndItem [idx].setIdxRegist(idx);			// index
			m_sndItem [idx].setSndPath(sb.ToString());	// file path & ext
			m_sndItem [idx].setSndExt(sndext);			// file ext
			
			m_sndItem [idx].setVolume(val);				// volume
			m_sndItem [idx].setGroup(grp);				// group
			m_sndItem [idx].setKind(kind);				// kind (music / sound / element)
			m_sndItem [idx].setPriority(prio);			// priority (0:high ~ 3:low)
			m_sndItem [idx].setLoopPos(loop0);			// loop position
			m_sndItem [idx].setLoopEnd(loop1);			// loop end position
			m_sndItem [idx].setPoly(poly);				// 0:polyphonic, 1:monophonic
			m_sndItem [idx].setFirstPrio(firstprio);	// first priority
			m_sndItem [idx].setUser(user);				// user value
			m_sndItem [idx].setTitle(sndtitle);			// sound title
			
			m_sndItem [idx].setSndName(sndname);				// set sound name
			m_sndItem [idx].setSndHash(crc32(m_sndItem[idx].getSndName()));		// hash-code of sound-name
			m_sndItem [idx].setSndFileHash(crc32(m_sndItem[idx].getSndPath()));	// hash-code of file-path
		}
		br.Close();
		ms.Close();
		
		// Sorting reorders items, so the array index no longer equals the registration index;
		// callers look items up by name or registration number.
		Array.Sort(m_sndItem);
		
		return string.Empty;
	}

	//============================
	// Utility analyze
	//============================
	public static string analyzeSoundList_delComment(string SoundListText)			// delete comment from text
	{
		string [] split = { "\r\n", "\r", "\n" };
		string [] lines = SoundListText.Split(split, StringSplitOptions.RemoveEmptyEntries);
		SoundListText = string.Empty;
		
		for(int i=0; i<lines.Length; i++){
			// Anything after "//" on a line is dropped, and lines left empty after trimming are
			// removed.
			int idx = lines[i].ToString().IndexOf("//");
			string line;
			if(idx >= 0){
				line = lines[i].ToString().Substring(0, idx);
			}else{
				line = lines[i];
			}
			
			line = line.Trim();
			if(line.Length > 0){
				SoundListText += line;
				SoundListText += "\n";
			}
		}
		return SoundListText;
	}
	
	public static string analyzeSoundList_tag(string SoundListText, string tag)		// pickup from tag
	{
		string tagStart = "<" + tag + ">";
		string tagEnd   = "</" + tag + ">";
		string [] split = { "\r\n", "\r", "\n" };
		string [] lines = SoundListText.Split(split, StringSplitOptions.RemoveEmptyEntries);
		bool flag = false;
		string retStr = string.Empty;
		
		for(int i=0; i<lines.Length; i++){
			// Lines that hold the tags themselves are never copied; only lines strictly between
			// them are.
			if(lines[i].ToString().IndexOf(tagStart) >= 0){
				flag = true;
			}else if(lines[i].ToString().IndexOf(tagEnd) >= 0){
				flag = false;
			}else if(flag){
				retStr += lines[i] + "\n";
			}
		}
		
		return retStr;
	}

	//============================
	// log
	//============================
	public static void _logD(string str)
	{
	}



	private static int crc32(string s)
	{
		byte[] bt = Encoding.UTF8.GetBytes(s);
		uint rt;
		
		// MSB-first CRC-32 using polynomial 0x04C11DB7, with an initial value and final XOR of
		// 0xFFFFFFFF and no bit reflection.
		rt = 0xFFFFFFFF;
		for (int i = 0; i < bt.Length; i++)
		{
			rt ^= (uint)bt[i] << 24;
			for (int j=0; j<8; j++)
			{
				uint w = rt & 0x80000000;
				if (w > 0)
				{
					rt = rt << 1 ^ 0x04c11db7;
				}
				else
				{
					rt <<= 1;
				}
			}
		}
		rt = rt ^ 0xFFFFFFFF;
		return (int)rt;
	}
}


/*****************
 * (static) utils.
 *****************/
public static class SdUtil
{
	/// <summary>
	/// Parses an optional "-" and then an optional "0x" prefix, stopping at the first invalid
	/// digit; e.g. "0x1f" gives 31 and "12a" gives 12. Overflow wraps silently.
	/// </summary>
	public static int str2int(string ss)
	{
		int ret = 0;
		int nd = 10;
		int sw = +1;
		string s = ss.Trim();			// remove space Chara
		
		if(s.StartsWith("-")){
			sw = -1;					// Sign is minus
			s = s.ToString().Substring(1, s.Length - 1);
		}else{
			sw = +1;					// Sign is plus
		}
		
		string hexlist;
		if(s.StartsWith("0x") || s.StartsWith("0X")){
			hexlist = "0123456789ABCDEFabcdef";
			nd = 16;					// 16進数
			s = s.ToString().Substring(2, s.Length - 2);
		}else{
			hexlist = "0123456789";
			nd = 10;					// 10進数
		}
		
		// 数値に変換
		ret = 0;
		for(int i=0; i<s.Length; i++){
			string hc = s.ToString().Substring(i, 1);			// Hex Chara
			int val = hexlist.ToString().IndexOf(hc.ToString());	// 16進数の1文字を数値にした
			if(val < 0){
				break;	// 0123456789ABCDEF 以外の文字
			}
			// Lower-case a-f sit at positions 16-21 of the digit list, so subtracting 6 maps them
			// to 10-15.
			if(val >= 16){
				val -= 6;
			}
			ret *= nd;
			ret += val;
		}
		
		ret *= sw;	// 符合を反映して戻り. 
		return ret;
	}
	
	/// <summary>
	/// Clamps val into [l, h]; l is assumed not to exceed h.
	/// </summary>
	public static int range(int val, int l, int h)					// limit value
	{
		if(val < l){
			val = l;
		}else if(val > h){
			val = h;
		}
		
		return val;
	}
}
