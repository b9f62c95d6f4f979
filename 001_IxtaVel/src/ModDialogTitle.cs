///////////////////////////////////////////////////////////////////////////////
///　モウロク装飾物
/// 　タイトル（小）
///////////////////////////////////////////////////////////////////////////////

using UnityEngine;


/// <summary>
/// モウロク装飾物：ダイアログタイトル（小）
/// </summary>
public class ModDialogTitle : ModuleBase
{
	/// <summary>
	/// Init reads only title_type from this parameter object.
	/// </summary>
	public class Param
	{				
		public TITLE_TYPE title_type;	// タイトルタイプ		
	}

	/// <summary>
	/// Several values share one child sprite and differ only in the animation played. INFORMATION,
	/// CAUTION and EXCHANGE use "Title"; GET_ITEM and LOGIN_BONUS use "ItemGet"; GET_RECIPE and
	/// RECIPE_LEVELUP use "OpenRecipe"; QUEST_SUCCESS and QUEST_FAILURE use "QuestResult". The two
	/// STAGE values use the "StageResult" group instead.
	/// </summary>
	public enum TITLE_TYPE
	{			
		NORMAL,			
		INFORMATION,	
		CAUTION,	
		LARGE,		
		LEVELUP,		
		GET_ITEM,
		LOGIN_BONUS,
		OPEN_FURNITURE,
		GET_RECIPE,
		RECIPE_LEVELUP,
		QUEST_SUCCESS,
		QUEST_FAILURE,
		STAGE_SUCCESS,
		STAGE_FAILURE,
		EXCHANGE,
	}

	private PackedSprite m_normal;
	private PackedSprite m_title;

	private PackedSprite m_large;
	private PackedSprite m_levelup;

	private PackedSprite m_item_get;
	
	private PackedSprite m_open_furniture;
	private PackedSprite m_open_recipe;

	private PackedSprite m_quest_result;
	/// <summary>
	/// Unlike the other fields this is a plain GameObject, because it groups several SimpleSprite
	/// children of which only one is drawn at a time.
	/// </summary>
	private GameObject   m_stage_result;
    //-------------------------------------------------------------------
    
	/// <summary>
	/// 初期化
	/// <summary>
	void Awake()
	{		
		// Every child is looked up once by a fixed name. If a name is missing, FindChild returns
		// null and the GetComponent call throws, so the prefab hierarchy must keep these names.
		m_normal = transform.FindChild("Normal").GetComponent<PackedSprite>();	
		m_title  = transform.FindChild("Title").GetComponent<PackedSprite>();
				
		m_large   = transform.FindChild("Large").GetComponent<PackedSprite>();
		m_levelup = transform.FindChild("LevelUp").GetComponent<PackedSprite>();		
		
		m_item_get = transform.FindChild("ItemGet").GetComponent<PackedSprite>();
		
		m_open_furniture = transform.FindChild("OpenFurniture").GetComponent<PackedSprite>();	
		m_open_recipe    = transform.FindChild("OpenRecipe").GetComponent<PackedSprite>();

		m_quest_result = transform.FindChild("QuestResult").GetComponent<PackedSprite>();
		m_stage_result = transform.FindChild("StageResult").gameObject;
	}

	/// <summary>
	/// 初期化
	/// <summary>
	public override void Init(object param)
	{		
		Param param0 = param as Param;

		// 全ての「タイトルタイプ」を非表示に
		foreach(Transform child in gameObject.transform)
		{
			// Every direct child is hidden first, so a second Init with a different type leaves
			// only the newly chosen title visible.
			child.gameObject.SetActive(false);
		}
		gameObject.SetActive(true);

		// 「タイトルタイプ」の指定により、表示
		PackedSprite sprite = null;
		GameObject root = null;

		// These stay 0 except in the two stage-result cases, and a value of 0 makes the final size
		// fall back to the chosen sprite.
		float width  = 0;
		float height = 0;

		switch(param0.title_type)
		{
		case TITLE_TYPE.NORMAL:
			sprite = m_normal;
			sprite.gameObject.SetActive(true);
			break;
		case TITLE_TYPE.INFORMATION:
			sprite = m_title;
			sprite.gameObject.SetActive(true);
			sprite.PlayAnim("Information");
			break;
		case TITLE_TYPE.CAUTION:
			sprite = m_title;
			sprite.gameObject.SetActive(true);
			sprite.PlayAnim("Caution");
			break;

		case TITLE_TYPE.LARGE:
			sprite = m_large;
			sprite.gameObject.SetActive(true);
			break;
		case TITLE_TYPE.LEVELUP:
			sprite = m_levelup;
			sprite.gameObject.SetActive(true);
			break;

		case TITLE_TYPE.GET_ITEM:
			sprite = m_item_get;
			sprite.gameObject.SetActive(true);
			sprite.PlayAnim("GetItem");
			break;
		case TITLE_TYPE.LOGIN_BONUS:
			sprite = m_item_get;
			sprite.gameObject.SetActive(true);
			sprite.PlayAnim("LoginBonus");
			break;

		case TITLE_TYPE.OPEN_FURNITURE:
			sprite = m_open_furniture;
			sprite.gameObject.SetActive(true);
			break;
		case TITLE_TYPE.GET_RECIPE:
			sprite = m_open_recipe;
			sprite.gameObject.SetActive(true);
			sprite.PlayAnim("Open");
			break;
		case TITLE_TYPE.RECIPE_LEVELUP:
			sprite = m_open_recipe;
			sprite.gameObject.SetActive(true);
			sprite.PlayAnim("LevelUp");
			break;

		case TITLE_TYPE.QUEST_SUCCESS:
			sprite = m_quest_result;
			sprite.gameObject.SetActive(true);
			sprite.PlayAnim("QuestSuccess");
			break;
		case TITLE_TYPE.QUEST_FAILURE:
			sprite = m_quest_result;
			sprite.gameObject.SetActive(true);
			sprite.PlayAnim("QuestFailure");
			break;
		case TITLE_TYPE.STAGE_SUCCESS:
			root = m_stage_result;
			// Every child of the stage group is activated and then every SimpleSprite renderer
			// under it is turned off. Only the named child ("Success" or "Failure") is re-enabled,
			// so the objects stay active while just one is drawn.
			foreach(Transform child in root.transform)
			{
				child.gameObject.SetActive(true);
			}
			root.SetActive(true);
			foreach(SimpleSprite child in root.GetComponentsInChildren<SimpleSprite>())
			{
				child.gameObject.renderer.enabled = false;
			}
			Transform stage_success  = root.transform.Find("Success");
			stage_success.renderer.enabled = true;
			// In the stage cases the size is taken from the SimpleSprite here because the sprite
			// variable is left null.
			width  = stage_success.GetComponent<SimpleSprite>().width;
			height = stage_success.GetComponent<SimpleSprite>().height;
			break;
		case TITLE_TYPE.STAGE_FAILURE:
			root = m_stage_result;
			foreach(Transform child in root.transform)
			{
				child.gameObject.SetActive(true);
			}
			root.SetActive(true);
			foreach(SimpleSprite child in root.GetComponentsInChildren<SimpleSprite>())
			{
				child.gameObject.renderer.enabled = false;
			}
			Transform stage_failure  = root.transform.Find("Failure");
			stage_failure.renderer.enabled = true;
			width  = stage_failure.GetComponent<SimpleSprite>().width;
			height = stage_failure.GetComponent<SimpleSprite>().height;
			break;
		case TITLE_TYPE.EXCHANGE:
			sprite = m_title;
			sprite.gameObject.SetActive(true);
			sprite.PlayAnim("Exchange");
			break;
		default:
			{
				// An unknown title type is only reported through the log here.
				DebugUtil.LogError("ModDialogTitle: unsupported title type -> " + param0.title_type);
			}
			break;
		}
		// A positive size recorded by a stage case wins; otherwise the active sprite's size is
		// used. For example, STAGE_FAILURE with a 300x80 "Failure" sprite gives Width 300 and
		// Height 80. NORMAL leaves both values at 0, so m_normal's width and height are taken.
		this.Width  = width  > 0 ? width  : sprite.width;
		this.Height = height > 0 ? height : sprite.height;
	}
} // end of class
