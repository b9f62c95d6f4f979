///////////////////////////////////////////////////////////////////////////////
///　モウロク装飾物
///　看板娘表示
///////////////////////////////////////////////////////////////////////////////

using UnityEngine;

/// <summary>
/// モウロク装飾物：看板娘
/// </summary>
public class ModHeroineAnim : ModuleBase {
    //////////////////////////////////////////////////////////////////
	// 	型
	//////////////////////////////////////////////////////////////////
	public class Param
	{
		/// <summary>
		/// type picks both the prefab pair and the pair of anchor children they are attached to.
		/// </summary>
		public TYPE type;
	}

	public enum TYPE
	{
		HAPPY,
		UNHAPPY,
	}

    //////////////////////////////////////////////////////////////////
	// 	定数
	//////////////////////////////////////////////////////////////////
	private const float MOD_WIDTH				= 200f;

    //////////////////////////////////////////////////////////////////
	// 	変数
	//////////////////////////////////////////////////////////////////
	[SerializeField] 
	private Object		m_prefabHappyHeroine;
	
	/// <summary>
	/// Each mood has two serialized prefabs: a character and an effect.
	/// </summary>
	[SerializeField]
	private Object		m_prefabHappyEffect;

	[SerializeField] 
	private Object		m_prefabUnhappyHeroine;
	
	[SerializeField]
	private Object		m_prefabUnhappyEffect;

    //////////////////////////////////////////////////////////////////
	// 	実装
	//////////////////////////////////////////////////////////////////

	public override void Init(object param) {
		Param param0  = param as Param;

		// The happy set is the default; only UNHAPPY switches to the other prefabs and anchors.
		Object obj_Heroine = m_prefabHappyHeroine;
		Object obj_Effect  = m_prefabHappyEffect;

		string anchorHeroineName = "AnchorHeroineHappy";
		string anchorEftName     = "AnchorEftHappy";
		
		if(param0.type == TYPE.UNHAPPY) {
			obj_Heroine         = m_prefabUnhappyHeroine;
			obj_Effect          = m_prefabUnhappyEffect;
			anchorHeroineName   = "AnchorHeroineUnhappy";
			anchorEftName       = "AnchorEftUnhappy";
		}

		// Both prefabs are instantiated at a small negative z and then attached to the anchors
		// chosen above.
		var heroine 			= Object.Instantiate(obj_Heroine, new Vector3(0, 0, -0.01f), Quaternion.identity) as GameObject;
		var effect 				= Object.Instantiate(obj_Effect, new Vector3(0, 0, -0.01f), Quaternion.identity) as GameObject;

		var anchorHeroine 		= transform.FindChild(anchorHeroineName).gameObject;
		var anchorEft 			= transform.FindChild(anchorEftName).gameObject;

		GameObjectUtil.Attatch(heroine, anchorHeroine);
		GameObjectUtil.Attatch(effect, anchorEft);

		// The wrap mode is set before Play, so both animations repeat until the objects are
		// removed.
		heroine.animation.wrapMode	= WrapMode.Loop;
		heroine.animation.Play();

		effect.animation.wrapMode	= WrapMode.Loop;
		effect.animation.Play();

		// The module reports zero width and takes its height from MOD_WIDTH, which is 200.
		this.Width  =  0;
        this.Height = MOD_WIDTH;
	}
}
