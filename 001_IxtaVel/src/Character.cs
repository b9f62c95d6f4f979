/*
 * Runs a scene character: a model that CharacterFactory builds asynchronously, plus its animation,
 * face texture, round shadow and head-top pop-ups. Static Create methods choose a build parameter
 * for each role (heroine, butler, idol, boss, player, random NPC). Create then adds this component
 * to a new GameObject and starts the factory coroutine, which calls Setup once the model exists.
 * Until then, face and animation requests are only recorded in m_face, m_anim and m_animName, and
 * Setup replays them. Icon, text, point and effect pops share one slot, so a new pop replaces the
 * old one, while the name plate is kept separately in m_pop_name.
 */
using UnityEngine;
using System.Collections.Generic;

public class Character : MonoBehaviour
{
	public enum Type
	{
		None,

		Heroine,

		Butler,

		Idol,

		Male,

		Female,
	}

	public enum Anim
	{
		None,

		Stay,

		Walk,

		Run,

		Sit,

		Shocked,

		Drink,

		Cook,

		Pose,

		Trudge,

		Eat,

		Stand,

		Happy,

		Custom,
	}

	/// <summary>
	/// Maps each logical animation to a clip name in the model's Animation component. Run shares
	/// the walk clip and differs only by the speed factor applied in SetAnimationSpeed. Custom maps
	/// to an empty string, so its clip name must come from the caller. None has no entry, and
	/// PlayAnimation returns before any lookup for it.
	/// </summary>
	static readonly Dictionary<Anim, string> animNames = new Dictionary<Anim, string>
	{
		{ Anim.Stay,		"stay"},
		{ Anim.Walk,		"walk"},
		{ Anim.Run,			"walk"},
		{ Anim.Sit,			"sit"},
		{ Anim.Shocked,		"gakkarisit"},
		{ Anim.Drink,		"drink"},
		{ Anim.Cook,		"cook"},
		{ Anim.Pose,		"pose"},
		{ Anim.Trudge,		"gakkariwalk"},
		{ Anim.Eat,			"eat"},
		{ Anim.Stand,		"stand"},
		{ Anim.Happy,		"happyspin"},
		{ Anim.Custom,		string.Empty},
	};

	/// <summary>
	/// Run plays the walk clip five times faster, e.g. a requested speed of 1.0 becomes a clip
	/// speed of 5.0 and five times the base walk speed.
	/// </summary>
	const float anim_run_speed = 5.0f;
	/// <summary>
	/// Extra multipliers used while IsRestlessSpeed holds: Walk and Cook get 1.5, every other
	/// animation gets 1.2.
	/// </summary>
	const float anim_fever_speed_default = 1.2f;
	const float anim_fever_speed_walk_and_cook = 1.5f;

	public enum Face
	{
		Normal,
		
		Shocked,

		Smile,

		Angry,
	}

	public enum Icon
	{
		None,

		Box,

		HeartSkinship,

		HeartPink,
	}

	/// <summary>
	/// Kept for the role checks, the walk speed lookup and the factory cleanup in OnDestroy.
	/// </summary>
	CharacterFactory.BuildParam 	m_buildParam;
	SoundPlayer 					sound;
	Face							m_face;
	TiledTextureController			m_tex_ctrl;
	Animation						m_animation;
	/// <summary>
	/// m_anim and m_animName hold the last accepted animation request, even one made before Setup,
	/// so Setup can replay it.
	/// </summary>
	Anim							m_anim;
	string							m_animName;
	GameObject						m_pop_obj = null;	// 頭上アイコン、頭上テキスト、プレイヤー発言
	GameObject						m_pop_name = null;	// 名前
	/// <summary>
	/// Effect pop handle; DestroyPop clears it together with m_pop_obj, so an effect never coexists
	/// with an icon or text pop.
	/// </summary>
	CharacterEffectFactory.EffectHandle				m_pop_effect = null;
	GameObject						m_shadow;
	/// <summary>
	/// Each pop prefab is loaded from Resources on first use and cached on this instance.
	/// </summary>
	Object							m_prefabPopIcon = null;
	Object							m_prefabPopText = null;
	Object							m_prefabPopTextSp = null;
	Object							m_prefabPopName = null;
	Object							m_prefabPopGainThemeCookingEventPoint = null;
	Object							m_prefabPopGainThemeCookingIdolPoint = null;
	float							m_walk_speed;
	bool							m_isFriend = false;
	uint							m_playerId = 0;
	int								m_idolId = 0;
	/// <summary>
	/// Set by Setup when the factory build finishes; before that m_animation, m_tex_ctrl and sound
	/// are still null.
	/// </summary>
	bool							m_isReady = false;
	/// <summary>
	/// Added to every pop's base height; it is stored so that pops created later pick up an offset
	/// set earlier.
	/// </summary>
	float							popHeightOffset = 0.0f;

	const float POP_HEIGHT_NAME					= 1.5f;
	const float POP_HEIGHT_ICON					= 2.0f;
	const float POP_HEIGHT_TEXT					= 2.0f;
	const float POP_HEIGHT_THEME_COOKING_EVENT_POINT = 2.0f;
	const float POP_HEIGHT_THEME_COOKING_IDOL_POINT	= 2.0f;

	/// <summary>
	/// Base movement speed per build type for Walk and Run, scaled by the effective animation speed
	/// in SetAnimationSpeed.
	/// </summary>
	static readonly Dictionary<CharacterFactory.BuildType, float> buildTypeToWalkSpeed = new Dictionary<CharacterFactory.BuildType, float>
	{
		{ CharacterFactory.BuildType.Heroine,	1.4341176f},
		{ CharacterFactory.BuildType.Female,	1.4341176f},
		{ CharacterFactory.BuildType.Butler,	1.8905882f},
		{ CharacterFactory.BuildType.Male,		1.8905882f},
		{ CharacterFactory.BuildType.Idol,		1.0782353f},
	};

	/// <summary>
	/// Derived in SetAnimationSpeed; it is zero for any animation other than Walk, Run and Trudge.
	/// </summary>
	public float WalkSpeed
	{
		get	{ return m_walk_speed; }
	}

	public bool IsHeroine()
	{
		return m_buildParam.type == CharacterFactory.BuildType.Heroine;
	}

	public bool IsButler()
	{
		return m_buildParam.type == CharacterFactory.BuildType.Butler;
	}

	/// <summary>
	/// Idol, Male and Female builds all count as customers.
	/// </summary>
	public bool IsCustomer()
	{
		return m_buildParam.type == CharacterFactory.BuildType.Idol ||
			m_buildParam.type == CharacterFactory.BuildType.Male ||
				m_buildParam.type == CharacterFactory.BuildType.Female;
	}

	public bool IsIdol()
	{
		return m_buildParam.type == CharacterFactory.BuildType.Idol;
	}

	public int GetIdolId()
	{
		return m_idolId;
	}

	public void SetIdolId(int id)
	{
		m_idolId = id;
	}

	public bool IsFriend()
	{
		return m_isFriend;
	}

	public void SetFriend(bool isFriend)
	{
		m_isFriend = isFriend;
	}

	/// <summary>
	/// A player id of zero means the character is not a player.
	/// </summary>
	public bool IsPlayer()
	{
		return m_playerId != 0;
	}

	public uint GetPlayerId()
	{
		return m_playerId;
	}

	public void SetPlayerId(uint id)
	{
		m_playerId = id;
	}

	/// <summary>
	/// Meaningful only after Setup has assigned m_animation.
	/// </summary>
	public bool IsPlaying()
	{
		return m_animation.isPlaying;
	}

	public bool IsReady()
	{
		return m_isReady;
	}

	/// <summary>
	/// An idol counts as a shop assistant only while RestaurantWork reports at least one idol shop
	/// assistant, which gives it the staff speed-up.
	/// </summary>
	bool IsIdolShopAssistant
	{
		get
		{
			return IsIdol () && RestaurantWork.Instance.IdolShopAssistant > 0;
		}
	}

	/// <summary>
	/// True for staff (heroine, butler or assisting idol) during fever or battle mode; customers
	/// never qualify.
	/// </summary>
	private bool IsRestlessSpeed()
	{
		return (IsHeroine () || IsButler () || IsIdolShopAssistant) &&
			(RestaurantWork.Instance.IsFever || RestaurantManager.Instance.StageManager.IsBattleMode);
	}

	/// <summary>
	/// Returns zero when the factory has no parts entry for the id, and callers then keep the
	/// template's model part.
	/// </summary>
	static uint getTransPartsCrc( ushort mdl_id )
	{
		return CharacterFactory.GetPartsCrcIfExists( mdl_id );
	}

	/// <summary>
	/// Builds the heroine from the user's parts. While transforming, transform part ids are tried
	/// first, and a zero id falls back to the normal part for that slot. Each resolved crc
	/// overwrites one modelCrc slot (1 hair, 2 face, 0 body), and a zero crc keeps the template
	/// slot.
	/// </summary>
	static Character CreateHeroine(bool isVisitor)
	{
		CharacterFactory.BuildParam buildParam = new CharacterFactory.BuildParam( CharacterFactory.GetHeroineBuildParam() );
		ushort hair_id = 0;
		ushort face_id = 0;
		ushort body_id = 0;
		if( RestaurantWork.Instance.IsTransforming )
		{
			hair_id = UserData.GetTransPartsID(CharacterFactory.Parts.Hair);
			face_id = UserData.GetTransPartsID(CharacterFactory.Parts.Face);
			body_id = UserData.GetTransPartsID(CharacterFactory.Parts.Body);
		}
		if( hair_id == 0 ) hair_id = UserData.GetPartsID(CharacterFactory.Parts.Hair);
		if( face_id == 0 ) face_id = UserData.GetPartsID(CharacterFactory.Parts.Face);
		if( body_id == 0 ) body_id = UserData.GetPartsID(CharacterFactory.Parts.Body);
		uint id = getTransPartsCrc( hair_id );
		if( id != 0 ) buildParam.modelCrc[1] = id;
		id = getTransPartsCrc( face_id );
		if( id != 0 ) buildParam.modelCrc[2] = id;
		id = getTransPartsCrc( body_id );
		if( id != 0 ) buildParam.modelCrc[0] = id;
		else if(isVisitor){
			uint[] models = CharacterFactory.GetNPCRandomModelNameCrc(CharacterFactory.Sex.Female );
			buildParam.modelCrc[0] = models[0];
		}
		return Create(buildParam);
	}

	public static Character CreateHeroine()
	{
		return CreateHeroine(false);
	}
	
	public static Character CreateVisitorHeroine()
	{
		return CreateHeroine(true);
	}

	public static Character CreateButler()
	{
		return Create(CharacterFactory.GetButlerBuildParam());
	}

	/// <summary>
	/// Only the last decimal digit of idol_id selects the idol info and the stored idol id, e.g. 23
	/// uses info 3, while the full id still picks the build parameter. Returns null with an error
	/// log when no info exists for that digit.
	/// </summary>
	public static Character CreateIdol(int idol_id)
	{
		int id = idol_id % 10;
		Idol.IdolInfo info = IdolWork.GetIdolInfo(id);
		if (info == null)
		{
			DebugUtil.LogError("shouldn't be here.");
			return null;
		}

		Character character = Create(CharacterFactory.GetIdolBuildParam(idol_id));
		character.SetIdolId(id);
		// The name plate is requested right away, without waiting for the model build to finish.
		character.ReqPopName(info.full_name , CharacterFactory.idolNameColor, PopName.ICON_TYPE.NONE);
		return character;
	}

	public static Character CreateCollaborate(int chara_id)
	{
		Character character = Create(CharacterFactory.GetCollaborateBuildParam(chara_id));
		character.SetIdolId(chara_id);
		return character;
	}

	/// <summary>
	/// A boss backed by an idol (nonzero idol_id) is built as that idol with the idol's name. Any
	/// other boss gets the boss build and a name plate with the boss icon.
	/// </summary>
	public static Character CreateBoss(uint bossId)
	{
		Stage.StageBossData data = RestaurantManager.Instance.StageManager.GetBossData(bossId);
		if (data.idol_id != 0)
		{
			return CreateIdol((int)data.idol_id);
		}

		CharacterFactory.BuildParam param = CharacterFactory.GetBossBuildParam(data);
		Character character = Create(param);
		if (character != null)
		{
			string bossName = TextResource.GetBossName((int)bossId);
			character.ReqPopName(bossName , CharacterFactory.bossNameColor, PopName.ICON_TYPE.BOSS);
		}
		else
		{
			DebugUtil.LogError("create boss character failed.");
		}
		return character;
	}

	/// <summary>
	/// Same flow as CreateBoss, but the boss data comes from the theme cooking manager.
	/// </summary>
	public static Character CreateThemeCookingBoss(uint uBossId)
	{
		Stage.StageBossData data = ThemeCooking.ThemeCookingManager.Instance.GetBossData(uBossId);
		if (data.idol_id != 0)
		{
			return CreateIdol((int)data.idol_id);
		}
		
		CharacterFactory.BuildParam param = CharacterFactory.GetBossBuildParam(data);
		Character character = Create(param);
		if (character != null)
		{
			string bossName = TextResource.GetBossName((int)uBossId);
			character.ReqPopName(bossName , CharacterFactory.bossNameColor, PopName.ICON_TYPE.BOSS);
		}
		else
		{
			DebugUtil.LogError("create boss character failed.");
		}
		return character;
	}

	/// <summary>
	/// Marks the character as a player, then reads community info to label it with the player's
	/// name, colored and iconed by friendship.
	/// </summary>
	static void InitializePlayerCharacter( Character character, uint playerId )
	{
		character.name = "Player";
		character.SetPlayerId( playerId );

		Community.PlayerInfo player_info = CommunityWork.getPlayerInfo( playerId );
		// 名前は固定色
		bool isFriend = player_info.friend;
		Color nameColor = isFriend ? CharacterFactory.friendNameColor : CharacterFactory.nonFriendNameColor;
		character.ReqPopName(player_info.name, nameColor, isFriend ? PopName.ICON_TYPE.FRIEND : PopName.ICON_TYPE.NONE );
		character.SetFriend( isFriend );
	}

	/// <summary>
	/// Starts from a female NPC build. When community info is found (nonzero id), it overwrites the
	/// hair, head and body slots with the player's parts. In the chef variant, a player with no
	/// body crc gets the fixed heroine body model instead of the NPC body.
	/// </summary>
	static Character CreatePlayerCharacter(uint player_id, bool isChef)
	{
		// @memo：先に女性に設定した後上書きする形
		CharacterFactory.BuildParam client_param = CharacterFactory.GetNPCBuildParam(CharacterFactory.Sex.Female);

		Community.PlayerInfo player_info = CommunityWork.getPlayerInfo(player_id);
		if (player_info.id != 0)
		{
			uint iMdlCrc;
			iMdlCrc = getTransPartsCrc( player_info.hair_id );
			if( iMdlCrc != 0 ) client_param.modelCrc[1] = iMdlCrc;
			iMdlCrc = getTransPartsCrc( player_info.head_id );
			if( iMdlCrc != 0 ) client_param.modelCrc[2] = iMdlCrc;
			iMdlCrc = getTransPartsCrc( player_info.body_id );
			if( iMdlCrc != 0 ) client_param.modelCrc[0] = iMdlCrc;
			else if(isChef){
				// Computes the crc of the default heroine body asset path.
				client_param.modelCrc[0] = (uint)StringCRC.Calc(ResourceManager.ManagedModelPath + "heroine_000_body_000");
			}
		}

		Character client = Create(client_param);
		if (client != null)
		{
			InitializePlayerCharacter(client, player_id);
		}
		else
		{
			DebugUtil.LogError("create player character failed.");
		}
		return client;
	}

	public static Character CreatePlayerCharacter(uint player_id)
	{
		return CreatePlayerCharacter(player_id, false);
	}

	public static Character CreatePlayerChefCharacter(uint player_id)
	{
		return CreatePlayerCharacter(player_id, true);
	}

	/// <summary>
	/// Builds a random NPC; dontAddCollider is passed through to the factory build.
	/// </summary>
	static Character CreateRandomNPC( bool dontAddCollider )
	{
		CharacterFactory.BuildParam param = CharacterFactory.GetNPCBuildParam();
		param.dontAddCollider = dontAddCollider;
		return Create(param);
	}

	/// <summary>
	/// Chooses the constructor by customer kind in a fixed order: idol, boss, player or friend,
	/// theme cooking boss, then random NPC. Because each check returns early, a customer flagged as
	/// both idol and boss is built as the idol.
	/// </summary>
	public static Character CreateCustomer(Restaurant.CustomerInfo customer_info)
	{
		if (customer_info.IsIdol)
		{
			return CreateIdol(customer_info.idolId);
		}

		if (customer_info.IsBoss)
		{
			return CreateBoss(customer_info.bossId);
		}

		if (customer_info.type == Restaurant.CUSTOMER_TYPE.PLAYER || customer_info.type == Restaurant.CUSTOMER_TYPE.FRIEND)
		{
			return CreatePlayerCharacter(customer_info.playerId);
		}
		
		if (customer_info.IsThemeCookingBoss)
		{
			return CreateThemeCookingBoss(customer_info.bossId);
		}

		return CreateRandomNPC(false);
	}

	/// <summary>
	/// Names the GameObject after the build type and starts the factory coroutine on it, returning
	/// at once. The character is not ready until the coroutine invokes Setup, so callers can set
	/// ids, name plates and animations in the meantime.
	/// </summary>
	static Character Create(CharacterFactory.BuildParam param)
	{
		GameObject obj = new GameObject(param.type.ToString());
		Character character = obj.AddComponent<Character>();
		character.m_buildParam = param;
		character.StartCoroutine(CharacterFactory.Build(character, param, character.Setup));
		return character;
	}

	/// <summary>
	/// Callback from CharacterFactory.Build once the model is assembled. It caches the sound
	/// player, the child texture controller and the child Animation, then reapplies the face and
	/// animation recorded while the build was pending.
	/// </summary>
	void Setup()
	{
		sound = GameObject.Find("SoundPlayer").GetComponent<SoundPlayer>();
		m_tex_ctrl = GetComponentInChildren<TiledTextureController>();
		m_animation = GetComponentInChildren<Animation>();
		m_isReady = true;
		SetFace(m_face);
		PlayAnim(m_anim, m_animName);
	}
	
	/// <summary>
	/// Defaults before Setup are the normal face and the stay clip, so Setup has something to play
	/// even if nothing was requested.
	/// </summary>
	void Awake()
	{
		m_isFriend = false;
		m_playerId = 0;
		m_face = Face.Normal;
		m_anim = Anim.Stay;
		m_animName = animNames[m_anim];
		popHeightOffset = 0.0f;
	}

	void Start()
	{
	}

	void Update()
	{
	}

	/// <summary>
	/// The Face value doubles as the texture tile index, e.g. Smile sets offset 2.
	/// </summary>
	public void SetFace(Face face)
	{
		if (m_tex_ctrl != null)
		{
			m_tex_ctrl.SetTextureOffset((int)face);
		}
		// Record the current face anyway.
		m_face = face;
	}

	public void SetRoundShadow(GameObject shadow)
	{
		m_shadow = shadow;
	}

	/// <summary>
	/// Write-only; does nothing until SetRoundShadow has supplied a shadow.
	/// </summary>
	public bool RoundShadowVisible
	{
		set
		{
			if (m_shadow != null)
			{
				m_shadow.gameObject.SetActive(value);
			}
		}
	}

	/// <summary>
	/// Shared path for PlayAnim and both CrossFadeAnim overloads. None is ignored, and Custom
	/// without a name logs an error; both leave the state unchanged. Otherwise it records the
	/// animation and resolved clip name before calling the delegate, so a request made before Setup
	/// is kept for replay. It then resets the speed to 1.0, which recomputes the per-animation
	/// multipliers.
	/// </summary>
	private void PlayAnimation(Anim anim,string customAnimName,System.Action<string> animationPlayer)
	{
		if(anim == Anim.None) return;
		
		if(anim == Anim.Custom && string.IsNullOrEmpty(customAnimName)){
			DebugUtil.LogError( "Custom type must specify valid name");
			return;
		}
		
		m_anim = anim;
		m_animName = (m_anim == Anim.Custom) ? (customAnimName) : (animNames[m_anim]);
		
		animationPlayer(m_animName);
		
		SetAnimationSpeed(1.0f);
	}
	
	/// <summary>
	/// Uses the current clip name when anim is the current animation, which is how a Custom clip is
	/// found; otherwise it uses the table entry. Returns null before Setup, for None, and for
	/// Custom when Custom is not current, since its table name is empty.
	/// </summary>
	public AnimationClip GetAnimationClip(Anim anim)
	{
		if (m_animation == null)		return null;
		string animName = m_animName;
		if (anim != m_anim && !animNames.TryGetValue(anim, out animName))	return null;
		if (string.IsNullOrEmpty(animName))	return null;
		return m_animation[animName].clip;
	}

	public void PlayAnim(Anim anim, string customAnimName = "")
	{
		PlayAnimation (anim, customAnimName, 
		               (animName) => {
			if(m_animation != null) m_animation.Play(animName);
		}
		);
	}

	public void CrossFadeAnim(Anim anim, string customAnimName = "")
	{
		PlayAnimation (anim, customAnimName, 
		               (animName) => {
			if(m_animation != null) m_animation.CrossFade(animName);
		}
		);
	}

	public void CrossFadeAnim(Anim anim,float fadeLength, string customAnimName = "")
	{
		PlayAnimation (anim, customAnimName, 
		               (animName) => {
			if(m_animation != null) m_animation.CrossFade(animName,fadeLength);
		}
		);
	}

	/// <summary>
	/// Paused means the current clip's AnimationState is disabled; reads false before Setup or when
	/// there is no clip name.
	/// </summary>
	public bool AnimationPaused
	{
		get
		{
			if (m_animation == null) return false;
			if (string.IsNullOrEmpty(m_animName))	return false;
			return m_animation[m_animName].enabled == false;
		}
		set
		{
			if (m_animation == null) return;
			if (string.IsNullOrEmpty(m_animName))	return;
			AnimationState state = m_animation[m_animName];
			// If an paused animation is to rewind, just ignore it.
			bool newState = value == false;
			if (newState && state.wrapMode == WrapMode.Default && state.normalizedTime == 0.0f)
			{
				return;
			}
			state.enabled = newState;
		}
	}

	/// <summary>
	/// Multiplies the requested speed by 5 for Run and by the fever ratio for staff during fever or
	/// battle. It applies the result to the current clip and derives WalkSpeed from it. Example: a
	/// butler running in fever at 1.0 gets 1.0*5*1.2 = 6.0 clip speed and 6.0*1.8905882 ≈ 11.34
	/// walk speed.
	/// </summary>
	public void SetAnimationSpeed(float speed)
	{
		if (m_anim == Anim.Run)
		{
			speed *= anim_run_speed;
		}
		if (IsRestlessSpeed())
		{
			speed *= AnimFeverSpeedRatio(m_anim);
		}
		// Computed even before Setup, so WalkSpeed is already valid while the model is still
		// building.
		m_walk_speed = speed * BaseWalkSpeed(m_anim,m_buildParam);
		if (m_animation != null && !string.IsNullOrEmpty(m_animName))
		{
			m_animation[m_animName].speed = speed;
		}
	}

	/// <summary>
	/// Trudge uses a fixed speed whatever the build type; every other animation returns 0, meaning
	/// no movement.
	/// </summary>
	static float BaseWalkSpeed(Anim anim,CharacterFactory.BuildParam buildParam)
	{
		switch (anim)
		{
			case Anim.Walk: case Anim.Run	: return buildTypeToWalkSpeed[buildParam.type];
			case Anim.Trudge				: return 1.8905882f;
		}
		return 0.0f;
	}

	/// <summary>
	/// Seeks the current clip; ignored before Setup or when there is no clip name.
	/// </summary>
	public float NormalizedAnimationTime
	{
		set
		{
			if (m_animation == null) return;
			if (string.IsNullOrEmpty(m_animName))	return;
			m_animation[m_animName].normalizedTime = value;
		}
	}

	float AnimFeverSpeedRatio(Anim anim)
	{
		return (anim == Anim.Cook || anim == Anim.Walk) ?
			anim_fever_speed_walk_and_cook : anim_fever_speed_default;
	}

	public Anim GetAnim()
	{
		return m_anim;
	}

	public string GetAnimName()
	{
		return m_animName;
	}

	/// <summary>
	/// Indexes m_animation directly, so it should be called only after Setup.
	/// </summary>
	public bool AnimExists(string animName)
	{
		return m_animation[animName] != null;
	}

	/// <summary>
	/// These overloads put each pop type at its own base height plus the shared offset.
	/// </summary>
	private static void SetHeightOffset(PopIconImage pop, float offset)
	{
		pop.Height = POP_HEIGHT_ICON + offset;
	}

	private static void SetHeightOffset(PopText pop, float offset)
	{
		pop.Height = POP_HEIGHT_TEXT + offset;
	}

	private static void SetHeightOffset(PopName pop, float offset)
	{
		pop.Height = POP_HEIGHT_NAME + offset;
	}

	/// <summary>
	/// Stores the offset for future pops and moves the existing ones. m_pop_obj may hold either an
	/// icon or a text pop, so both component types are tried; point pops are not moved.
	/// </summary>
	public float PopHeightOffset
	{
		set
		{
			popHeightOffset = value;

			if (m_pop_obj != null)
			{
				var popIconPop = m_pop_obj.GetComponent<PopIconImage>();
				if (popIconPop != null)
				{
					SetHeightOffset(popIconPop, popHeightOffset);
				}
				else
				{
					var popTextPop = m_pop_obj.GetComponent<PopText>();
					if (popTextPop != null)
					{
						SetHeightOffset(popTextPop, popHeightOffset);
					}
				}
			}

			if (m_pop_name != null)
			{
				var popName = m_pop_name.GetComponent<PopName>();
				SetHeightOffset(popName, popHeightOffset);
			}
		}
	}

	/// <summary>
	/// Replaces any current pop with the requested icon and plays its sound; Icon.None only clears
	/// the slot. Both heart icons share one sound.
	/// </summary>
	public void PopIcon(Icon icon)
	{
		DestroyPop();

		if (icon == Icon.None)
		{
			return;
		}
		
		if (m_prefabPopIcon == null)
		{
			m_prefabPopIcon = Resources.Load("UI/Prefabs/PopIcon");
		}
		m_pop_obj = Instantiate(m_prefabPopIcon) as GameObject;
		if (m_pop_obj != null)
		{
			var pop = m_pop_obj.GetComponent<PopIconImage>();
			pop.Attach(gameObject);
			pop.Height = POP_HEIGHT_ICON + popHeightOffset;
			switch( icon )
			{
			case Icon.Box:
				pop.SetIcon(PopIconImage.TYPE.BOX);
				// sound stays null until Setup runs, so an icon popped during the build is silent.
				if(sound != null)
				{
					sound.PlaySe( "SE_SYS_KYAKU_BOX_DERU", 0.0f );
				}
				break;
			case Icon.HeartSkinship:
				pop.SetIcon(PopIconImage.TYPE.HEART_SKINSHIP);
				if(sound != null)
				{
					sound.PlaySe( "SE_SYS_IDOL_HEART_DERU", 0.0f );
				}
				break;
			case Icon.HeartPink:
				pop.SetIcon(PopIconImage.TYPE.HEART_PINK);
				if(sound != null)
				{
					sound.PlaySe( "SE_SYS_IDOL_HEART_DERU", 0.0f );
				}
				break;
			}
		}
	}

	/// <summary>
	/// The current icon, text or effect is removed before the new effect is created.
	/// </summary>
	public void PopEffect(uint crc)
	{
		DestroyPop();
		m_pop_effect = CharacterEffectFactory.CreateEffect(gameObject, crc);
	}
	
	/// <summary>
	/// PopText and PopTextSp differ only in their prefab; both go through the private PopText
	/// overload.
	/// </summary>
	public void PopText(string text)
	{	
		if (m_prefabPopText == null)
		{
			m_prefabPopText = Resources.Load("UI/Prefabs/PopText");
		}
		
		PopText(text, m_prefabPopText);
	}

	public void PopTextSp(string text)
	{
		if (m_prefabPopTextSp == null)
		{
			m_prefabPopTextSp = Resources.Load("UI/Prefabs/PopTextSp");
		}

		PopText(text, m_prefabPopTextSp);
	}

	/// <summary>
	/// Shows the point pop with a sound; the point value and the distance and timing defaults are
	/// passed to the pop unchanged.
	/// </summary>
	public void PopGainThemeCookingEventPoint( uint uPoint, float fPopMoveDistance = 1.0f, float fPopWaitTime = 2.0f, float fPopMoveTime = 0.5f )
	{
		if (m_prefabPopGainThemeCookingEventPoint == null)
		{
			m_prefabPopGainThemeCookingEventPoint = Resources.Load("UI/Prefabs/PopGainThemeCookingEventPoint");
		}

		DestroyPop();

		m_pop_obj = Instantiate(m_prefabPopGainThemeCookingEventPoint) as GameObject;

		if (m_pop_obj != null)
		{
			var pop = m_pop_obj.GetComponent<PopGainThemeCookingEventPoint>();
			pop.Attach(gameObject);
			pop.Height = POP_HEIGHT_THEME_COOKING_EVENT_POINT + popHeightOffset;
			if(sound != null)
			{
				sound.PlaySe("SE_HEAD_UP", 0.0f);
			}

			pop.Pop(uPoint, fPopMoveDistance, fPopWaitTime, fPopMoveTime);
		}
	}

	/// <summary>
	/// Shows the idol point gauge pop with a sound; the two positions and the three timings are
	/// passed to the pop unchanged.
	/// </summary>
	public void PopGainThemeCookingIdolPoint( float fBeforePos, float fAfterPos, float fGaugeMoveBeforeTime = 0.5f, float fGaugeMovingTime = 1.0f, float fGaugeMoveAfterTime = 0.5f )
	{
		if (m_prefabPopGainThemeCookingIdolPoint == null)
		{
			m_prefabPopGainThemeCookingIdolPoint = Resources.Load("UI/Prefabs/PopGainThemeCookingIdolPoint");
		}
		
		DestroyPop();
		
		m_pop_obj = Instantiate(m_prefabPopGainThemeCookingIdolPoint) as GameObject;
		
		if (m_pop_obj != null)
		{
			var pop = m_pop_obj.GetComponent<PopGainThemeCookingIdolPoint>();
			pop.Attach(gameObject);
			pop.Height = POP_HEIGHT_THEME_COOKING_IDOL_POINT + popHeightOffset;
			if(sound != null)
			{
				sound.PlaySe("SE_HEAD_UP", 0.0f);
			}
			
			pop.Pop( fBeforePos, fAfterPos, fGaugeMoveBeforeTime, fGaugeMovingTime, fGaugeMoveAfterTime );
		}
	}

	/// <summary>
	/// Clears the slot first, so a null or empty text just removes the current pop.
	/// </summary>
	private void PopText(string text, Object prefabPopText)
	{
		DestroyPop();
		
		if (string.IsNullOrEmpty(text))
		{
			return;
		}
		
		m_pop_obj = Instantiate(prefabPopText) as GameObject;
		if (m_pop_obj != null)
		{
			var pop = m_pop_obj.GetComponent<PopText>();
			pop.Attach(gameObject);
			pop.Text = text;
			pop.Height = POP_HEIGHT_TEXT + popHeightOffset;
			if(sound != null)
			{
				sound.PlaySe("SE_HEAD_UP", 0.0f);
			}
		}
	}
	
	/// <summary>
	/// Replaces the name plate, and an empty name leaves the character without one. The plate lives
	/// outside m_pop_obj, so icon and text pops never remove it.
	/// </summary>
	private void ReqPopName(string str_name, Color color, PopName.ICON_TYPE iconType)
	{
		DestroyPopName();
		
		if (string.IsNullOrEmpty(str_name))
		{
			return;
		}
		
		if (m_prefabPopName == null)
		{
			m_prefabPopName = Resources.Load("UI/Prefabs/PopName");
		}
		m_pop_name  = Instantiate(m_prefabPopName) as GameObject;
		if(m_pop_name != null)
		{
			var pop = m_pop_name.GetComponent<PopName>();
			pop.Attach(gameObject);
			pop.Height = POP_HEIGHT_NAME + popHeightOffset;
			pop.Name = str_name;
			pop.Color = color;
			pop.IconType = iconType;
		}
	}
	
	/// <summary>
	/// Clears the slot only when it holds a text pop, leaving icons and point pops in place. In
	/// that case any active effect goes too, because DestroyPop clears both.
	/// </summary>
	public void DestroyPopText()
	{
		if (m_pop_obj == null)
		{
			return;
		}
		
		PopText pop = m_pop_obj.GetComponent<PopText>();
		if( pop != null )
		{
			DestroyPop();
		}
	}

	public void DestroyPopEffect()
	{
		if (m_pop_effect != null)
		{
			m_pop_effect.Destroy();
			m_pop_effect = null;
		}
	}

	/// <summary>
	/// Unity destroys the object only after the current frame's update, but the field is cleared at
	/// once so a new pop can take the slot immediately.
	/// </summary>
	public void DestroyPop()
	{
		if (m_pop_obj != null)
		{
			Destroy(m_pop_obj);
		}
		m_pop_obj = null;

		DestroyPopEffect();
	}

	/// <summary>
	/// Shows or hides the name plate without destroying it.
	/// </summary>
	public bool PopNameVisibility
	{
		set
		{
			if(m_pop_name != null)
			{
				var pop = m_pop_name.GetComponent<PopName>();
				pop.Visibility = value;
			}
		}
	}
	
	private void DestroyPopName()
	{
		if(m_pop_name != null)
		{
			Destroy(m_pop_name);
		}
		m_pop_name = null;
	}
	
	/// <summary>
	/// Destroys the pops together with the character and hands the build parameter back to
	/// CharacterFactory for its cleanup.
	/// </summary>
	void OnDestroy()
	{
		DestroyPop();
		DestroyPopName();
		CharacterFactory.Destroy( m_buildParam );
	}
}
