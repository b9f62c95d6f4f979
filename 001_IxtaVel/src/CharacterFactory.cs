/*
 * Builds character GameObjects from three model parts (body, hair, face), each given as a CRC of a
 * managed model path, plus a set of motion clips. The Get*BuildParam methods choose those CRCs:
 * random NPCs draw each part from per-sex pools that OnStageChanged refills from stage data,
 * bosses override random parts with their own, and idols, collaborations, the heroine and the
 * butler use fixed name patterns. Build is a coroutine that loads everything, puts the parts
 * together under the character, adds clips, a collider and a shadow, then calls the completion
 * callback. Destroy unloads the same resources, so it must get the same BuildParam. Face materials
 * are cached across characters until Clear destroys them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CharacterFactory {
	public enum BuildType {
		Heroine,
		Butler,
		Idol,
		Male,
		Female,
	};
	public enum Parts {
		Body,
		Hair,
		Face,
	};
	public enum Sex {
		Male,
		Female,
	};
	private const string character_path = "Models/Managed";
	private const string motion_path = "Motions";
	private const string shadow_path = "Models/Prefabs/RoundShadow";
	private const int look_num = 4;

	public class BuildParam {
		public BuildType type;
		/// <summary>
		/// Indexed by (int)Parts: 0 body, 1 hair, 2 face.
		/// </summary>
		public uint[] modelCrc = new uint[ System.Enum.GetValues( typeof( Parts ) ).Length ];
		public int idolId;
		public bool dontAddCollider = false;
		
		public BuildParam() {
		}
		
		/// <summary>
		/// Makes a new array and copies the three CRCs by value, so the copy does not share the
		/// source's array.
		/// </summary>
		public BuildParam( BuildParam source ) {
			this.type = source.type;
			this.modelCrc[ 0 ] = source.modelCrc[ 0 ];
			this.modelCrc[ 1 ] = source.modelCrc[ 1 ];
			this.modelCrc[ 2 ] = source.modelCrc[ 2 ];
			this.idolId = source.idolId;
			this.dontAddCollider = source.dontAddCollider;
		}
	}
	
	/// <summary>
	/// Holds one pool of candidate CRCs for each part; Build picks each part on its own, so a
	/// result can mix body, hair and face from different stage NPC entries.
	/// </summary>
	private class RandomModelNameBuilder
	{
		private List<uint>[] modelCrcs;
		
		public RandomModelNameBuilder()
		{
			modelCrcs = new List<uint>[ System.Enum.GetValues( typeof( Parts ) ).Length ];
			for ( int i = 0; i < modelCrcs.Length; i++ ) {
				modelCrcs[ i ] = new List<uint>();
			}
		}

		public void Clear()
		{
			foreach( var item in modelCrcs ) {
				item.Clear();
			}
		}

		/// <summary>
		/// False if any part pool is empty.
		/// </summary>
		public bool IsValid
		{
			get { 
				foreach( var item in modelCrcs ) {
					if ( item.Count == 0 ) {
						return false;					
					}
				}
				return true;
			}
		}

		public void AddModelNameCrc( Parts parts, uint crc )
		{
			modelCrcs[ ( int )parts ].Add( crc );
		}

		public uint[] Build()
		{
			return new uint[] {
				RandomUtil.RandomElement( modelCrcs[ 0 ] ),
				RandomUtil.RandomElement( modelCrcs[ 1 ] ),
				RandomUtil.RandomElement( modelCrcs[ 2 ] )
			};
		}
	}
	
	public static float MaleRate
	{
		get;
		set;
	}
	
	/// <summary>
	/// Indexed by (int)Sex: 0 male, 1 female; filled by the static constructor.
	/// </summary>
	private static RandomModelNameBuilder[] npcModelNameBuilder = new RandomModelNameBuilder[System.Enum.GetValues(typeof(Sex)).Length];


	private static readonly Dictionary<Stage.NPC_SEX, Sex> stageNpcSexToSex 
		= new Dictionary<Stage.NPC_SEX, Sex>{
		{Stage.NPC_SEX.SEX_MALE, Sex.Male},
		{Stage.NPC_SEX.SEX_FEMALE, Sex.Female},
	};

	private static readonly Dictionary<Stage.NPC_SEX, Sex> stageNpcSexToBuildType 
		= new Dictionary<Stage.NPC_SEX, Sex>{
		{Stage.NPC_SEX.SEX_MALE, Sex.Male},
		{Stage.NPC_SEX.SEX_FEMALE, Sex.Female},
	};

	public static void AddNPCModelNameCrc( Sex sex, Parts parts, uint crc )
	{
		npcModelNameBuilder[ ( int ) sex ].AddModelNameCrc( parts, crc );
	}

	/// <summary>
	/// Each stage NPC entry adds one CRC to each of the three part pools of its sex.
	/// </summary>
	private static void AddNPCModelNameCrc( Stage.StageNPCData data )
	{
		Sex sex = stageNpcSexToSex[ data.sex ];
		AddNPCModelNameCrc( sex, Parts.Body, GameWork.Instance.getModelNameCrc( ( int )data.body_id ) );
		AddNPCModelNameCrc( sex, Parts.Hair, GameWork.Instance.getModelNameCrc( ( int )data.hair_id ) );
		AddNPCModelNameCrc( sex, Parts.Face, GameWork.Instance.getModelNameCrc( ( int )data.face_id ) );
	}
	
	public static void OnStageChanged( uint stageId )
	{
		// The pools are cleared first, so only the new stage's NPC parts can be drawn.
		ClearNPCModelNames();

		Stage.StageData stageData = RestaurantManager.Instance.StageManager.GetStageData( stageId );
		if ( stageData.npc_data == null ) {
			DebugUtil.LogError( "invalid stage data" );
		}
		// These checks only log. A null npc_data is skipped below and leaves the pools empty.
		else if ( stageData.npc_data.Length != stageData.npc_data_num ) {
			DebugUtil.LogError( "invalid NPC data" );
		}

		if ( stageData.npc_data != null ) {
			Array.ForEach( stageData.npc_data, AddNPCModelNameCrc );
		}
		
		// The stored rate is in ten-thousandths: 2500 gives 0.25, so about a quarter of random
		// NPCs are male.
		MaleRate = ( float )stageData.npc_male_rate / 10000.0f;

		if ( DebugUtil.isDebugBuild ) {
			// A pool is only required when that sex can be drawn: males when MaleRate is above 0,
			// females when it is below 1.
			if ( MaleRate > 0.0f && npcModelNameBuilder[ 0 ].IsValid == false) {
				DebugUtil.LogError( "male model list is invalid." );
			}
			if ( MaleRate < 1.0f && npcModelNameBuilder[ 1 ].IsValid == false) {
				DebugUtil.LogError( "female model list is invalid." );
			}
		}
	}
	

	/// <summary>
	/// Returns 0 for id 0, for a zero CRC, or for a resource that does not exist (the last case is
	/// logged), so callers treat 0 as "keep the current part".
	/// </summary>
	public static uint GetPartsCrcIfExists( int mdl_id )
	{
		if ( mdl_id != 0 ) {
			uint crc = GameWork.GetModelNameCrc( mdl_id );
			if (crc != 0u) {
				if (ResourceManager.Exists(crc)) {
					return crc;
				} 
				DebugUtil.LogError(crc.ToString("x8") + " is not exists.");
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Random.value below MaleRate picks Male; MaleRate 0 always picks Female.
	/// </summary>
	public static BuildParam GetNPCBuildParam()
	{
		Sex sex = ( ( UnityEngine.Random.value < MaleRate ) ? Sex.Male : Sex.Female );
		return GetNPCBuildParam( sex );
	}

	public static uint[] GetNPCRandomModelNameCrc( Sex sex )
	{
		return npcModelNameBuilder[ ( int )sex ].Build();
	}

	public static BuildParam GetNPCBuildParam( Sex sex )
	{
		BuildType type = ( sex == Sex.Male ) ? BuildType.Male : BuildType.Female;

		BuildParam param = new BuildParam();
		param.type = type;
		param.modelCrc = GetNPCRandomModelNameCrc( sex );
		
		return param;
	}

	public static void ClearNPCModelNames()
	{
		foreach ( var builder in npcModelNameBuilder ) {
			builder.Clear();
		}
	}

	/// <summary>
	/// The boss starts as a random NPC of its sex, then each part it defines and that exists
	/// replaces the random one.
	/// </summary>
	public static BuildParam GetBossBuildParam( Stage.StageBossData stageBossData )
	{
		if ( stageBossData.sex == Stage.NPC_SEX.SEX_WOMAN_MAN ) {
			DebugUtil.LogError( "Klinefelter syndrome?" );
		}

		Sex sex = stageNpcSexToBuildType[ stageBossData.sex ];
		
		BuildParam param = GetNPCBuildParam( sex );

		uint crc = GetPartsCrcIfExists( ( int )stageBossData.hair_id );
		if ( crc != 0 ) {
			param.modelCrc[ 1 ] = crc;
		}
		
		crc = GetPartsCrcIfExists( ( int )stageBossData.face_id );
		if ( crc != 0 ) {
			param.modelCrc[ 2 ] = crc;
		}

		crc = GetPartsCrcIfExists( ( int )stageBossData.body_id );
		if ( crc != 0 ) {
			param.modelCrc[ 0 ] = crc;
		}
		
		return param;
	}
	
	/// <summary>
	/// An idol id holds the character in its last digit and the costume in the rest: 23 gives
	/// idol_003_body_002 and so on. If any of the three parts is missing, all three fall back to
	/// costume 000.
	/// </summary>
	private static uint[] GetIdolModelNameCrc( int idolId )
	{		
		int char_id = idolId % 10;
		int cloth_id = idolId / 10;
		
		string body_file = string.Format( "idol_{0:D3}", char_id  );
		string costume = string.Format( "_{0:D3}", cloth_id );
		
		uint body_crc = ( uint )StringCRC.Calc( ResourceManager.ManagedModelPath + body_file + "_body" + costume );
		uint hair_crc = ( uint )StringCRC.Calc( ResourceManager.ManagedModelPath + body_file + "_hair" + costume );
		uint face_crc = ( uint )StringCRC.Calc( ResourceManager.ManagedModelPath + body_file + "_face" + costume );
		
		if (   !ResourceManager.Exists( body_crc )
			|| !ResourceManager.Exists( hair_crc )
			|| !ResourceManager.Exists( face_crc ) ) {
			DebugUtil.LogWarning("not exist model chara id = " + char_id + " cloth_id = " + cloth_id);
			
			body_crc = ( uint )StringCRC.Calc( ResourceManager.ManagedModelPath + body_file + "_body_000" );
			hair_crc = ( uint )StringCRC.Calc( ResourceManager.ManagedModelPath + body_file + "_hair_000" );
			face_crc = ( uint )StringCRC.Calc( ResourceManager.ManagedModelPath + body_file + "_face_000" );
		}

		uint[] modelNameCrc = new uint[ 3 ]{
			body_crc, hair_crc, face_crc
		};
		
		return modelNameCrc;
	}


	public static BuildParam GetIdolBuildParam( int idol_id )
	{
		int char_id = idol_id % 10;
		BuildParam param = new BuildParam();
		param.type = BuildType.Idol;
		param.modelCrc = GetIdolModelNameCrc( idol_id );
		// Only the character digit is stored, so AnimationNames builds a pose clip like
		// ssl_idol003_pose; a character digit of 0 falls back to the common pose.
		param.idolId = char_id;
		
		return param;
	}
	
	/// <summary>
	/// Uses nCharaId / 10 as the model number, so 47 gives collaborate_004_*_000; idolId stays 0,
	/// so these characters get the common pose with the idol walk.
	/// </summary>
	private static uint[] GetCollaborateModelNameCrc ( int nCharaId )
	{
		int nBodyId = nCharaId / 10;
		string szBodyPath = string.Format( "collaborate_{0:D3}", nBodyId );

		uint body_crc = ( uint )StringCRC.Calc ( ResourceManager.ManagedModelPath + szBodyPath + "_body_000" );
		uint hair_crc = ( uint )StringCRC.Calc ( ResourceManager.ManagedModelPath + szBodyPath + "_hair_000" );
		uint face_crc = ( uint )StringCRC.Calc ( ResourceManager.ManagedModelPath + szBodyPath + "_face_000" );

		uint[] modelNameCrc = new uint[ 3 ]
		{
			body_crc, hair_crc, face_crc
		};

		return modelNameCrc;
	}
	
	public static BuildParam GetCollaborateBuildParam(int nCharaId)
	{
		BuildParam param = new BuildParam();
		param.type = BuildType.Idol;
		param.modelCrc = GetCollaborateModelNameCrc (nCharaId);
		
		return param;
	}
	
	/// <summary>
	/// type is left at its default, Heroine.
	/// </summary>
	private static readonly BuildParam heroineParam
		= new BuildParam {
		modelCrc = new uint[ 3 ] {
			( uint )StringCRC.Calc( ResourceManager.ManagedModelPath + "heroine_000_body_000" ),
			( uint )StringCRC.Calc( ResourceManager.ManagedModelPath + "heroine_000_hair_000" ),
			( uint )StringCRC.Calc( ResourceManager.ManagedModelPath + "heroine_000_face_000" ),
		}
	};
	
	
	private static readonly BuildParam butlerParam
		= new BuildParam {
		type = BuildType.Butler,
		modelCrc = new uint[ 3 ] {
			( uint )StringCRC.Calc( ResourceManager.ManagedModelPath + "oldman_000_body_000" ),
			( uint )StringCRC.Calc( ResourceManager.ManagedModelPath + "oldman_000_hair_000" ),
			( uint )StringCRC.Calc( ResourceManager.ManagedModelPath + "oldman_000_face_000" ),
		}
	};
	
	/// <summary>
	/// Returns the same shared instance on every call, so changes made through it affect every
	/// later caller.
	/// </summary>
	public static BuildParam GetHeroineBuildParam()
	{
		return heroineParam;
	}
	
	public static BuildParam GetButlerBuildParam()
	{
		return butlerParam;
	}

	private static uint PartsCrc( BuildParam param, Parts parts )
	{
		return param.modelCrc[ ( int )parts ];
	}

	public static readonly Color32 friendNameColor = new Color32( 128, 192, 255, 255 );
	public static readonly Color32 nonFriendNameColor = new Color32( 128, 255, 128, 255 );
	public static readonly Color32 idolNameColor = new Color32( 255, 255, 255, 255 );
	public static readonly Color32 bossNameColor = new Color32( 255, 128, 128, 255 );
	
	/// <summary>
	/// Texture offsets for the four quadrants of a 2×2 tiled face texture.
	/// </summary>
	private static readonly Vector2[] offsets = new Vector2[] {
		new Vector2( 0.0f, 0.0f ),
		new Vector2( 0.0f, 0.5f ),
		new Vector2( 0.5f, 0.0f ),
		new Vector2( 0.5f, 0.5f ),
	};
	
	/// <summary>
	/// Face material sets keyed by the source material name, shared by all built characters until
	/// Clear.
	/// </summary>
	private static Dictionary<string, UnityEngine.Material[]> m_dict_materials;
	private static ResourceManager m_resource;
	
	static CharacterFactory()
	{
		DebugUtil.Log( "CharacterFactory.ctro" );
		m_dict_materials = new Dictionary<string, UnityEngine.Material[]>();

		for ( int i = 0; i < npcModelNameBuilder.Length; i++ ) {
			npcModelNameBuilder[ i ] = new RandomModelNameBuilder();
		}
	}
	
	/// <summary>
	/// Looks up the scene object named ResourceManager once and caches it; stays null while no such
	/// object is found.
	/// </summary>
	private static ResourceManager ResourceMgr
	{
		get {
			if ( m_resource == null ) {
				GameObject go = GameObject.Find( "ResourceManager" );
				if ( go != null ) {
					m_resource = go.GetComponent< ResourceManager >();
				}
			}
			return m_resource;
		}
	}

	/// <summary>
	/// Destroys the cached material copies; characters still using them lose their face materials.
	/// </summary>
	public static void Clear()
	{
		if ( m_dict_materials != null ) {
			foreach ( var drawerMaterials in m_dict_materials ) {
				for ( int i = 0; i < drawerMaterials.Value.Length; i++ ) {
					UnityEngine.GameObject.Destroy( drawerMaterials.Value[ i ] );
					drawerMaterials.Value[ i ] = null;
				}
			}
			m_dict_materials.Clear();
		}
	}
	
	private static readonly string[] commonAnimationNames 
		= new string[] {
		"ssl_common_drink", 
		"ssl_common_eat", 
		"ssl_common_gakkarisit", 
		"ssl_common_gakkariwalk",
		"ssl_common_sit", 
		"ssl_common_stay",
	};
	
	private static readonly string[] heroineAnimationNames 
		= new string[] {
		"ssl_heroine_cook", 
		"ssl_heroine_happyspin",
	};
	
	private static readonly string[] butlerAnimationNames
		= new string[] {
		"ssl_butler_stand",
	};
	
	private static readonly string[] empty
		= new string[0];
	
	
	private static readonly Dictionary<BuildType, string> walkAnimationNames
		= new Dictionary<BuildType, string>{
		{ BuildType.Heroine, "ssl_woman_walk" },
		{ BuildType.Butler, "ssl_man_walk" },
		{ BuildType.Idol, "ssl_idol_walk" },
		{ BuildType.Male, "ssl_man_walk" },
		{ BuildType.Female, "ssl_woman_walk" },
	};
	
	private static readonly Dictionary<BuildType, string[]> exclusiveAnimationNames 
		= new Dictionary<BuildType, string[]> {
		{ BuildType.Heroine, heroineAnimationNames },
		{ BuildType.Butler, butlerAnimationNames },
		{ BuildType.Idol, empty },
		{ BuildType.Male, empty},
		{ BuildType.Female, empty},
	};

	/// <summary>
	/// Loads the three parts at the same time, then loads motions one by one, yielding a frame
	/// while any load is pending. complete is called only after the whole character is put
	/// together.
	/// </summary>
	public static IEnumerator Build( Character chara,
		BuildParam param,
		System.Action complete )
	{
		int handle_body = ResourceMgr.Load( PartsCrc( param, Parts.Body ) );
		int handle_hair = ResourceMgr.Load( PartsCrc( param, Parts.Hair ) );
		int handle_face = ResourceMgr.Load( PartsCrc( param, Parts.Face ) );
		while ( !ResourceMgr.IsDone( handle_body ) ||
		        !ResourceMgr.IsDone( handle_hair ) ||
		        !ResourceMgr.IsDone( handle_face ) ) {
			yield return 0;
		}
		
		List<AnimationClip> anim_clips = new List<AnimationClip>();
		
		foreach ( string motion_file in AnimationNames( param.type, param.idolId ) ) {
			int handle = ResourceMgr.Load( motion_path + "/" + motion_file );
			while ( !ResourceMgr.IsDone( handle ) ) {
				yield return 0;
			}
			UnityEngine.Object o = ResourceMgr.GetObject( handle );
			// Each motion resource is instantiated only to take its clip and is destroyed right
			// away.
			GameObject go = UnityEngine.Object.Instantiate( o ) as GameObject;
			AnimationClip clip = go.animation.clip;
			anim_clips.Add( clip );
			GameObject.DestroyImmediate( go );
		}

		UnityEngine.Object fbx_body = ResourceMgr.GetObject( handle_body );
		UnityEngine.Object fbx_hair = ResourceMgr.GetObject( handle_hair );
		UnityEngine.Object fbx_face = ResourceMgr.GetObject( handle_face );

		GameObject body = UnityEngine.Object.Instantiate( fbx_body ) as GameObject;
		
		GameObject face = UnityEngine.Object.Instantiate( fbx_face ) as GameObject;
		
		GameObject hair = UnityEngine.Object.Instantiate( fbx_hair ) as GameObject;
		
		// Only the body's Animation stays, so the body alone plays the clips; the head parts
		// follow it through the head bone.
		UnityEngine.Object.Destroy( hair.GetComponent< Animation >() );
		UnityEngine.Object.Destroy( face.GetComponent< Animation >() );
		
		AttachObjects( body, chara.gameObject );
		
		// Face and hair are parented to this bone path, which must exist in the body model.
		Transform head = body.transform.Find( "Evtrs/Hips/Spine/Head" );
		AttachObjects( face, head.gameObject );
		AttachObjects( hair, head.gameObject );
		
		MeshRenderer mr = face.GetComponentInChildren< MeshRenderer >();
		// The first character with a given face material makes four copies, one per quadrant
		// offset; later characters reuse them.
		if ( !m_dict_materials.ContainsKey( mr.sharedMaterial.name ) ) {

			Material[] materials = new Material[ offsets.Length ];
			for ( int i = 0; i < offsets.Length; i++ ) {
				materials[ i ] = new Material( mr.sharedMaterial );
				materials[ i ].SetTextureOffset( "_MainTex", offsets[ i ] );
			}
			m_dict_materials[ mr.sharedMaterial.name ] = materials;
		}
		
		TiledTextureController ctrl = mr.gameObject.AddComponent< TiledTextureController >();
		ctrl.SetMaterials( m_dict_materials[ mr.sharedMaterial.name ] );
		
		if ( !param.dontAddCollider ) {
			// 当たり判定を付ける
			BoxCollider bc = chara.gameObject.AddComponent< BoxCollider >();
			bc.isTrigger = false;
			// Center 0.7 and height 1.4 put the box's bottom at the character's origin.
			bc.center = new Vector3( 0.0f, 0.7f, 0.0f );
			bc.size = new Vector3( 0.7f, 1.4f, 0.7f );
		}
		
		// アニメーションを追加する
		var anim = chara.gameObject.GetComponentInChildren( typeof( Animation ) ) as Animation;
		anim.cullingType = AnimationCullingType.AlwaysAnimate;
		
		foreach ( AnimationClip clip in anim_clips ) {
			
			// Clips are added under the text after the last underscore: ssl_common_drink becomes
			// "drink" and ssl_idol003_pose becomes "pose".
			string[] clip_names = clip.name.Split( new char[]{ '_' } );
			string name = string.Empty;
			if ( clip_names.Length >= 2 ) {
				name = clip_names[ clip_names.Length - 1 ];
			} else {
				name = clip.name;
			}
			
			anim.AddClip( clip, name );
		}
		
		// 影を付け足す
		GameObject shadow = UnityEngine.Object.Instantiate( Resources.Load( shadow_path ) ) as GameObject;
		AttachObjects( shadow, chara.gameObject );
		chara.SetRoundShadow( shadow );
		
		chara.SetFriend( false );

		if ( complete != null ) {
			complete();
		}
	}

	/// <summary>
	/// Unloads by the same part CRCs and motion paths that Build loaded, so type and idolId must
	/// match the build.
	/// </summary>
	public static void Destroy( BuildParam param )
	{
		foreach ( Parts parts in System.Enum.GetValues( typeof( Parts ) ) ) {
			ResourceMgr.Unload( PartsCrc( param, parts ) );
		}
		foreach ( var motionName in AnimationNames( param.type, param.idolId ) ) {
			ResourceMgr.Unload( motion_path + "/" + motionName );
		}
	}
	
	/// <summary>
	/// Length is common clips plus the type's exclusive clips plus one walk and one pose: 6 + 2 + 1
	/// + 1 = 10 for the heroine, 8 for a Male NPC.
	/// </summary>
	private static string[] AnimationNames( BuildType type, int idolId )
	{
		int sum = 0;
		sum += commonAnimationNames.Length;
		sum += exclusiveAnimationNames[ type ].Length;
		sum++;
		sum++;

		string[] animationNames = new string[ sum ];
		DebugUtil.Log( "array size:" + animationNames + ", num:" + sum );

		sum = 0;
		foreach ( string s in commonAnimationNames ) {
			animationNames[ sum ] = s;
			sum++;
		}
		
		foreach ( string s in exclusiveAnimationNames[ type ] ) {
			animationNames[ sum ] = s;
			sum++;
		}
		
		animationNames[ sum ] = walkAnimationNames[ type ];
		sum++;
		
		if ( idolId != 0 ) {
			animationNames[ sum ] = string.Format( "ssl_idol{0:D3}_pose", idolId );
		} else {
			animationNames[ sum ] = "ssl_common_pose";
		}
		
		DebugUtil.Log( "AnimationNames.ctor complete" );

		return animationNames;
	}
	
	/// <summary>
	/// Resets the child to the parent's origin with no local rotation.
	/// </summary>
	private static void AttachObjects( GameObject child, GameObject prnt ) {
		child.transform.parent = prnt.transform;
		child.transform.localPosition = Vector3.zero;
		child.transform.localRotation = Quaternion.identity;
	}
}
