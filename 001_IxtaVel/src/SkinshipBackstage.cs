/*
 * Owns the shared objects of the skinship mode. Init loads the header, center and footer UI
 * prefabs under UIRoot, builds pools of effect objects, the fog and white planes, takes the
 * registered controllers, and creates the SkinshipBasic and SkinshipReaction helpers; Term
 * destroys or releases them again. Other code reaches all of this through the getters. Update
 * drives the helpers, the opening info UI and the touch fields each frame, and starts a requested
 * BGM once no environment sound or BGM is playing. PushState and PopState save and later write
 * back the model's expression and talk-window settings.
 */
using UnityEngine;

public class SkinshipBackstage
{
	private SkinshipCore m_core = null;
	/// <summary>
	/// Copied from the scenario parameters in Init; FriendshipLv maps it through the thresholds
	/// held by SkinshipBasic.
	/// </summary>
	private int m_friendshipValue = 0;

	private SkinshipBasic m_basic = null;
	private SkinshipReaction m_reaction = null;

	private GameObject m_uiRoot;
	private GameObject m_uiHeader;
	private GameObject m_uiCenter;
	private GameObject m_uiFooter;

	private SkinshipOpeningInfoUIs m_openingInfoUIs = null;

	/// <summary>
	/// Three counters exposed through HeartCount; this class only allocates them and leaves them at
	/// zero.
	/// </summary>
	private int[] m_heartCount = new int[3];

	private SkinshipNormalCount m_nmlSuccessCnt;
	private UIPanel            m_nmlSuccessCntPanel;
	private SkinshipNormalCount m_nmlFailCnt;
	private UIPanel            m_nmlFailCntPanel;

	private GameObject m_whitePlane;
	private UIPanel    m_titleLabel;
	private GameObject m_scrFog;
	private UIPanel    m_touchOK;
	private GameObject[] m_effs000;
	private GameObject[] m_effs002;
	private GameObject[] m_effs004;
	private GameObject[] m_effs006;
	private GameObject[] m_effs008;
	private GameObject[] m_effs012;
	private GameObject[] m_effs013;
	private GameObject[] m_effs014;

	private GameObject[] m_fbxEffs000;
	private GameObject[] m_fbxEffs001;

	private L2dModelController			m_l2dModel;	  
	private TouchField[]				m_touchFields;


	/// <summary>
	/// Pending BGM label, where empty means no request. ReqPlayBgm sets it and Update consumes it.
	/// </summary>
	private string m_reqBgmLbl = string.Empty;

	private TalkManager m_talkManager;
	private TalkTextController m_talkText;
	private SoundWorker        m_sound;
	private FadeController     m_fade;

	/// <summary>
	/// The fields from here to m_quitButtonEnable are the snapshot filled by PushState and applied
	/// by PopState; PopState writes default values if PushState never ran.
	/// </summary>
	private L2dDefinition.DistanceLv m_distanceLv;
	private int    m_idleMotion;
	private string m_eyeExpression;
	private string m_mouthExpression;
	private float  m_cheekBrush;
	private float  m_eyeOpen;
	private float  m_mouthOpen;
	private bool   m_talkWindowVisible;
	private bool   m_talkTouchable;
	private Color  m_talkTextColor;
	private bool   m_quitButtonEnable;


	public SkinshipCore Core 
	{
		get { return m_core; }
	}

	public int FriendshipValue
	{
		get { return m_friendshipValue; }
	}

	public SkinshipDefinition.FriendshipLv FriendshipLv
	{
		get 
		{ 
			// Depends on the thresholds in Basic.Item, which are filled only after Basic has
			// finished loading.
			return this.Basic.GetFriendshipLv( m_friendshipValue ); 
		}
	}

	public int[] HeartCount
	{
		get { return m_heartCount; }
	}


	public SkinshipBasic Basic
	{
		get { return m_basic; }
	}

	public SkinshipReaction Reaction
	{
		get { return m_reaction; }
	}

	public GameObject UiRoot
	{
		get { return m_uiRoot; }
	}

	public GameObject UiHeader
	{
		get { return m_uiHeader; }
	}

	public GameObject UiCenter
	{
		get { return m_uiCenter; }
	}

	public GameObject UiFooter
	{
		get { return m_uiFooter; }
	}


	public SkinshipOpeningInfoUIs OpeningInfoUIs
	{
		get { return m_openingInfoUIs; }
	}


	public L2dModelController L2dModel
	{
		get { return m_l2dModel; }
	}



	public TouchField[] TouchFields
	{
		get { return m_touchFields; }
	}


	public TalkManager TalkManager
	{
		get { return m_talkManager; }
	}

	public TalkTextController TalkText
	{
		get { return m_talkText; }
	}
	
	public SoundWorker Sound
	{
		get { return m_sound; }
	}
	
	public FadeController Fade
	{
		get { return m_fade; }
	}
	

	public SkinshipNormalCount NmlSuccessCnt
	{
		get { return m_nmlSuccessCnt; }
	}
	
	public UIPanel NmlSuccessCntPanel
	{
		get { return m_nmlSuccessCntPanel; }
	}
	
	public SkinshipNormalCount NmlFailCnt 
	{
		get { return m_nmlFailCnt; }
	}
	
	public UIPanel NmlFailCntPanel
	{
		get { return m_nmlFailCntPanel; }
	}
	

	public GameObject WhitePlane
	{
		get { return m_whitePlane; }
	}
	
	
	public UIPanel TitleLabel
	{
		get { return m_titleLabel; }
	}
	
	
	public GameObject ScrFog
	{
		get { return m_scrFog; }
	}



	public UIPanel TouchOK
	{
		get { return m_touchOK; }
	}
	

	/// <summary>
	/// Returns the first pooled object whose ParticleSystem is not playing, or null when every one
	/// is busy, so callers must handle null. Reading the same property twice without playing the
	/// result in between returns the same object.
	/// </summary>
	private GameObject GetEmptyEffect( GameObject[] effs )
	{
		foreach(GameObject eff in effs)
		{
			if( !eff.GetComponent<ParticleSystem>().isPlaying )
			{
				return eff;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Same pool lookup, tested on the Animation component; Init stops each animation so that every
	/// object starts out free.
	/// </summary>
	private GameObject GetEmptyFbxEffect( GameObject[] effs )
	{
		foreach(GameObject eff in effs)
		{
			if( !eff.GetComponent<Animation>().isPlaying )
			{
				return eff;
			}
		}
		
		return null;
	}


	/// <summary>
	/// Pool sizes are set in Init: 3 objects each for 000, 004, 006 and 008, 5 for 002, and 2 each
	/// for 012, 013 and 014.
	/// </summary>
	public GameObject Eff000
	{
		get { return GetEmptyEffect(m_effs000); }
	}
	
	public GameObject Eff002
	{
		get { return GetEmptyEffect(m_effs002); }
	}

	public GameObject Eff004
	{
		get { return GetEmptyEffect(m_effs004); }
	}

	public GameObject Eff006
	{
		get { return GetEmptyEffect(m_effs006); }
	}

	public GameObject Eff008
	{
		get { return GetEmptyEffect(m_effs008); }
	}

	public GameObject Eff012
	{
		get { return GetEmptyEffect(m_effs012); }
	}

	public GameObject Eff013
	{
		get { return GetEmptyEffect(m_effs013); }
	}

	public GameObject Eff014
	{
		get { return GetEmptyEffect(m_effs014); }
	}

	/// <summary>
	/// Draws from the five skinship_icon_red objects; FbxEff001 draws from the four
	/// skinship_icon_blue ones.
	/// </summary>
	public GameObject FbxEff000
	{
		get { return GetEmptyFbxEffect(m_fbxEffs000); }
	}
	
	public GameObject FbxEff001
	{
		get { return GetEmptyFbxEffect(m_fbxEffs001); }
	}



	public Color TalkTextDefaultColor
	{
		get { return m_talkTextColor; }
	}


	/// <summary>
	/// Must run before the getters or Update are used. It needs a GameObject named UIRoot with
	/// Header, Center and Footer children, and takes the friendship value from GameWork. Touch
	/// fields are not created here; InitTouchFields does that separately.
	/// </summary>
	public void Init( SkinshipCore core )
	{
		m_core = core;

		
		GameWork.ScriptParamForSkinship param = GameWork.GetScriptParamForSkinship();
		m_friendshipValue = param.friendship;



		m_uiRoot = GameObject.Find("UIRoot");
		
		m_uiHeader = (GameObject)Object.Instantiate(Resources.Load("Scenario/Prefabs/UI_Header")); 
		// Each UI prefab is parented, then reset to identity rotation, zero position and unit
		// scale so that it sits exactly at its anchor.
		m_uiHeader.transform.parent        = m_uiRoot.transform.FindChild("Header");
		m_uiHeader.transform.localRotation = Quaternion.identity;
		m_uiHeader.transform.localPosition = Vector3.zero;
		m_uiHeader.transform.localScale    = Vector3.one;

		m_uiCenter = (GameObject)Object.Instantiate(Resources.Load("Scenario/Prefabs/UI_Center")); 
		m_uiCenter.transform.parent        = m_uiRoot.transform.FindChild("Center");
		m_uiCenter.transform.localRotation = Quaternion.identity;
		m_uiCenter.transform.localPosition = Vector3.zero;
		m_uiCenter.transform.localScale    = Vector3.one;
		
		m_uiFooter = (GameObject)Object.Instantiate(Resources.Load("Scenario/Prefabs/UI_Footer")); 
		m_uiFooter.transform.parent        = m_uiRoot.transform.FindChild("Footer");
		m_uiFooter.transform.localRotation = Quaternion.identity;
		m_uiFooter.transform.localPosition = Vector3.zero;
		m_uiFooter.transform.localScale    = Vector3.one;
		

		m_openingInfoUIs = new SkinshipOpeningInfoUIs();
		// Takes the footer object, so this call has to come after m_uiFooter is built.
		m_openingInfoUIs.Init( m_core, m_uiFooter ); 


		// Counters and panels are found by child name in the header and footer prefabs; a renamed
		// child makes FindChild return null and the GetComponent call fail.
		m_nmlSuccessCnt     = m_uiHeader.transform.FindChild("SuccessCount").GetComponent<SkinshipNormalCount>();
		m_nmlSuccessCntPanel = m_uiHeader.transform.FindChild("SuccessCount").GetComponent<UIPanel>();
		m_nmlFailCnt        = m_uiHeader.transform.FindChild("FailCount").GetComponent<SkinshipNormalCount>();
		m_nmlFailCntPanel = m_uiHeader.transform.FindChild("FailCount").GetComponent<UIPanel>();
		
		



		// Parented to the main camera so it moves with the view; its renderer starts disabled
		// until something shows it.
		m_whitePlane = (GameObject)Object.Instantiate(Resources.Load("Scenario/Prefabs/WhitePlane"));
		m_whitePlane.renderer.enabled = false;
		m_whitePlane.transform.parent = Camera.main.transform;

		
		m_titleLabel = m_uiHeader.transform.FindChild("Title").GetComponent<UIPanel>();

		
		m_scrFog = (GameObject)Object.Instantiate(Resources.Load("Scenario/Prefabs/ScreenFog")); 
		m_scrFog.transform.parent        = Camera.main.transform;
		m_scrFog.transform.localRotation = Quaternion.identity;
		// Placed 100 units along the camera's local z and hidden until needed.
		m_scrFog.transform.localPosition = new Vector3( 0, 0, 100 );
		m_scrFog.transform.localScale    = Vector3.one;
		m_scrFog.renderer.enabled = false;

		m_touchOK = m_uiFooter.transform.FindChild("TouchOK").GetComponent<UIPanel>();

		m_effs000 = new GameObject[3];
		for( int i=0; i<m_effs000.Length; ++i ) {
			m_effs000[i] = (GameObject)Object.Instantiate(Resources.Load("Effects/Skinship_000"));
		}

		m_effs002 = new GameObject[5];
		for( int i=0; i<m_effs002.Length; ++i ) {
			m_effs002[i] = (GameObject)Object.Instantiate(Resources.Load("Effects/Skinship_002"));
		}

		m_effs004 = new GameObject[3];
		for( int i=0; i<m_effs004.Length; ++i ) {
			m_effs004[i] = (GameObject)Object.Instantiate(Resources.Load("Effects/Skinship_004"));
		}

		m_effs006 = new GameObject[3];
		for( int i=0; i<m_effs006.Length; ++i ) {
			m_effs006[i] = (GameObject)Object.Instantiate(Resources.Load("Effects/Skinship_006"));
		}

		m_effs008 = new GameObject[3];
		for( int i=0; i<m_effs008.Length; ++i ) {
			m_effs008[i] = (GameObject)Object.Instantiate(Resources.Load("Effects/Skinship_008"));
		}

		m_effs012 = new GameObject[2];
		for( int i=0; i<m_effs012.Length; ++i ) {
			m_effs012[i] = (GameObject)Object.Instantiate(Resources.Load("Effects/Skinship_012"));
		}

		m_effs013 = new GameObject[2];
		for( int i=0; i<m_effs013.Length; ++i ) {
			m_effs013[i] = (GameObject)Object.Instantiate(Resources.Load("Effects/Skinship_013"));
		}

		m_effs014 = new GameObject[2];
		for( int i=0; i<m_effs014.Length; ++i ) {
			m_effs014[i] = (GameObject)Object.Instantiate(Resources.Load("Effects/Skinship_014"));
		}

		m_fbxEffs000 = new GameObject[5];
		for( int i=0; i<m_fbxEffs000.Length; ++i ) {
			m_fbxEffs000[i] = (GameObject)Object.Instantiate(Resources.Load("Effects/skinship_icon_red"));
			// Stopped right after creation so GetEmptyFbxEffect treats the object as free.
			m_fbxEffs000[i].GetComponent<Animation>().Stop();
		}

		m_fbxEffs001 = new GameObject[4];
		for( int i=0; i<m_fbxEffs001.Length; ++i ) {
			m_fbxEffs001[i] = (GameObject)Object.Instantiate(Resources.Load("Effects/skinship_icon_blue"));
			m_fbxEffs001[i].GetComponent<Animation>().Stop();
		}

		
		// These come from GetRegisteredInstance, so each controller must already be registered
		// when Init runs.
		m_l2dModel = L2dModelController.GetRegisteredInstance();
		m_talkManager = TalkManager.GetRegisteredInstance();
		m_talkText    = TalkTextController.GetRegisteredInstance();
		m_sound    = SoundWorker.GetRegisteredInstance();
		m_fade     = FadeController.GetRegisteredInstance();
		

		// Created empty; SkinshipBasic holds no data until its Load is called and Update has seen
		// the request finish.
		m_basic    = new SkinshipBasic();
		m_reaction = new SkinshipReaction();
	}
	

	/// <summary>
	/// Terminates the helpers first, then destroys the objects Init instantiated. The registered
	/// controllers, the opening info UI and the looked-up panels are only released by clearing the
	/// references. Calling Term twice, or without Init, would fail on the null effect arrays.
	/// </summary>
	public void Term()
	{
		if( m_basic != null ) {
			m_basic.Term();
			m_basic = null;
		}

		if( m_reaction != null ) {
			m_reaction.Term();
			m_reaction = null;
		}

		m_openingInfoUIs = null;


		Object.Destroy( m_whitePlane );
		m_whitePlane = null;

		m_titleLabel = null;


		Object.Destroy( m_scrFog );
		m_scrFog = null;

		m_touchOK = null;

		for( int i=0; i<m_effs000.Length; ++i ) {
			Object.Destroy( m_effs000[i] );
			m_effs000[i] = null;
		}
		m_effs000 = null;

		for( int i=0; i<m_effs002.Length; ++i ) {
			Object.Destroy( m_effs002[i] );
			m_effs002[i] = null;
		}
		m_effs002 = null;

		for( int i=0; i<m_effs004.Length; ++i ) {
			Object.Destroy( m_effs004[i] );
			m_effs004[i] = null;
		}
		m_effs004 = null;

		for( int i=0; i<m_effs006.Length; ++i ) {
			Object.Destroy( m_effs006[i] );
			m_effs006[i] = null;
		}
		m_effs006 = null;

		for( int i=0; i<m_effs008.Length; ++i ) {
			Object.Destroy( m_effs008[i] );
			m_effs008[i] = null;
		}
		m_effs008 = null;

		for( int i=0; i<m_effs012.Length; ++i ) {
			Object.Destroy( m_effs012[i] );
			m_effs012[i] = null;
		}
		m_effs012 = null;

		for( int i=0; i<m_effs013.Length; ++i ) {
			Object.Destroy( m_effs013[i] );
			m_effs013[i] = null;
		}
		m_effs013 = null;

		for( int i=0; i<m_effs014.Length; ++i ) {
			Object.Destroy( m_effs014[i] );
			m_effs014[i] = null;
		}
		m_effs014 = null;



		for( int i=0; i<m_fbxEffs000.Length; ++i ) {
			Object.Destroy( m_fbxEffs000[i] );
			m_fbxEffs000[i] = null;
		}
		m_fbxEffs000 = null;

		for( int i=0; i<m_fbxEffs001.Length; ++i ) {
			Object.Destroy( m_fbxEffs001[i] );
			m_fbxEffs001[i] = null;
		}
		m_fbxEffs001 = null;

		// Guarded because InitTouchFields may never have run; the loop assumes the six fields that
		// InitTouchFields creates.
		if( m_touchFields != null ) {
			for( int i=0; i<6; ++i ) {
				m_touchFields[i].Term();
				m_touchFields[i] = null;
			}
			m_touchFields = null;
		}



		m_l2dModel = null;
		m_talkManager = null;
		m_talkText    = null;
		m_sound       = null;
		m_fade        = null;
		


		Object.Destroy( m_uiHeader );
		m_uiHeader = null;
		
		Object.Destroy( m_uiCenter );
		m_uiCenter = null;
		
		Object.Destroy( m_uiFooter );
		m_uiFooter = null;
		
		m_uiRoot = null;

	}


	/// <summary>
	/// Call this before changing the model or talk window so that PopState can write the same
	/// values back.
	/// </summary>
	public void PushState()
	{
		m_distanceLv    = m_l2dModel.GetDistanceLv();
		m_eyeExpression = m_l2dModel.GetEyeExpression();
		m_mouthExpression = m_l2dModel.GetMouthExpression();
		m_cheekBrush    = m_l2dModel.GetCheekBrush();
		m_eyeOpen       = m_l2dModel.GetEyeOpen();
		m_mouthOpen     = m_l2dModel.GetMouthOpen();
		m_idleMotion = m_l2dModel.GetIdleMotion();
		
		m_talkWindowVisible = m_talkText.GetFrameVisibility();
		m_talkTouchable     = m_talkText.GetTouchable();
		m_talkTextColor     = m_talkText.GetTalkColor();
		
		// Only the renderer state is recorded; PopState applies that one value to both the
		// collider and the renderer.
		m_quitButtonEnable = m_core.scenarioCore.Backstage.QuitButton.renderer.enabled;
	}
	
	public void PopState()
	{
		m_l2dModel.SetDistanceLv   (m_distanceLv, -1f);
		m_l2dModel.SetEyeExpression( m_eyeExpression );
		m_l2dModel.SetMouthExpression( m_mouthExpression );
		m_l2dModel.SetCheekBrush( m_cheekBrush );
		m_l2dModel.SetEyeOpen( m_eyeOpen );
		m_l2dModel.SetMouthOpen( m_mouthOpen );
		m_l2dModel.SetIdleMotion( m_idleMotion );
		
		m_talkText.SetFrameVisibility( m_talkWindowVisible );
		m_talkText.SetTouchable( m_talkTouchable );
		m_talkText.SetTalkColor( m_talkTextColor );
		// The SS frame is always hidden on restore, whatever its state was before.
		m_talkText.SetFrameSSVisibility(false);
		
		
		GameObject quitButton = m_core.scenarioCore.Backstage.QuitButton;
		quitButton.GetComponent<BoxCollider>().enabled = m_quitButtonEnable;
		quitButton.renderer.enabled                    = m_quitButtonEnable;
		

	}

	
	/// <summary>
	/// Runs every frame. SkinshipBasic only finishes loading inside its own Update, so its data
	/// never arrives unless this is called.
	/// </summary>
	public void Update()
	{
		// The null checks let the per-frame loop keep running after Term has released a helper.
		// The opening info UI is called without a check, so Init must have run first.
		if( m_basic != null ) m_basic.Update();
		if( m_reaction != null ) m_reaction.Update(); 

		m_openingInfoUIs.Update();

		if( m_touchFields != null ) {
			for( int i=0; i<6; ++i ) {
				m_touchFields[i].Update();
			}
		}

		// The request waits until neither environment sound nor BGM is playing, then plays with
		// 2.0 as the second argument and clears the label so it starts only once. For example,
		// after ReqPlayBgm("x") while a BGM is still playing, nothing happens until that BGM
		// stops.
		if(m_reqBgmLbl != string.Empty && !Core.Backstage.Sound.IsPlayEnv() && !Core.Backstage.Sound.IsPlayBgm())
		{
			Core.Backstage.Sound.PlayBgm(m_reqBgmLbl, 2.0f);
			m_reqBgmLbl = string.Empty;
		}
		
	}


	public void InitTouchFields()
	{
		// Creates six fields, one for each TouchFieldKind value 0 to 5 by casting the index;
		// Update and Term loop over the same fixed count.
		int fieldNum = 6;
		m_touchFields = new TouchField[fieldNum];

		for( int i=0; i<fieldNum; ++i ) {
			m_touchFields[i] = new TouchField();
			m_touchFields[i].Init( m_core, (L2dDefinition.TouchFieldKind)i );
		}
	}

	/// <summary>
	/// Only records the label; a second call before playback replaces the first request.
	/// </summary>
	public void ReqPlayBgm(string reqBgmLbl)
	{
		m_reqBgmLbl = reqBgmLbl;
	}

}
