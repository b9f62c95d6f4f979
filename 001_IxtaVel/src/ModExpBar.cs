/*
 * Draws a segmented fill bar inside a scalable frame: a base fill, four added segments chained
 * after it, and a separate extra fill. Init sizes the frame and derives the usable bar width as
 * the frame width minus 16. It then anchors the base and extra fills at that width's left end,
 * applies every rate and aligns the segments. The capitalised Set methods change one rate and then
 * re-run updateAlign so the added segments follow the base fill. The lowercase set methods only
 * resize a bar. Every rate is clamped to 0..1 and multiplied by the bar width.
 */
using UnityEngine;

/// <summary>
/// モウロク装飾物
/// 　経験値バー
/// </summary>
public class ModExpBar : ModuleBase
{
	public class Param
	{			
		public float base_rate;
		public float ext_rate;
		/// <summary>
		/// The array defaults to four entries, matching the four added segments; Init walks its
		/// whole length.
		/// </summary>
		public float[] add_rates = new float[4];
		public float width;
	}

    private UIScalableWindow base_;
	private PackedSprite baseBar;
	private PackedSprite[] addBars;
	private PackedSprite extBar;
	/// <summary>
	/// This is assigned in Init. Until then it is 0, so any rate set earlier produces a zero-width
	/// bar.
	/// </summary>
	private float bar_max_width;
    //-------------------------------------------------------------------
	
    /// <summary>
	/// 初期化
	/// <summary>
	void Awake()
	{		
		base_ = GetComponentInChildren<UIScalableWindow>();
		
		baseBar = transform.FindChild("Bar").GetComponent<PackedSprite>();
		
		// The added segments are fixed at four children, "Bar0" to "Bar3", in this order.
		addBars = new PackedSprite[4];
		addBars[0] = transform.FindChild("Bar0").GetComponent<PackedSprite>();
		addBars[1] = transform.FindChild("Bar1").GetComponent<PackedSprite>();
		addBars[2] = transform.FindChild("Bar2").GetComponent<PackedSprite>();
		addBars[3] = transform.FindChild("Bar3").GetComponent<PackedSprite>();
		
		extBar = transform.FindChild("BarEx").GetComponent<PackedSprite>();	
	}

	/// <summary>
	/// 初期化
	/// <summary>
	public override void Init(object param)
	{		
		Param param0 = param as Param;
		
		// 幅を最大値に決定
		base_.SetWidth(param0.width);		
		
		// バーの最大値を決定
		bar_max_width = param0.width - 16f;		
		
		// バーの位置を最大値のぶん左にずらす
		baseBar.transform.localPosition = new Vector3(-0.5f * bar_max_width, 0, -0.02f);
		// The base and extra fills share the same left x and differ only in z. updateAlign does
		// not move the extra fill.
		extBar.transform.localPosition  = new Vector3(-0.5f * bar_max_width, 0, -0.01f);

		// バーの初期化
		setBaseRate(param0.base_rate);
		
		// Rates are applied in index order, and the final updateAlign call positions the segments.
		for (int i = 0; i < param0.add_rates.Length; i++)
		{
			setAddRate(i, param0.add_rates[i]);
		}
		
		setExtraRate(param0.ext_rate);
		
		// 各テクスチャの表示位置調整
		updateAlign();
		
		// モジュール幅、高さの設定
		Width  = param0.width;
		// The module height is read back from the frame after SetWidth.
		Height = base_.height;
	}

	/// <summary>
	/// ベース割合設定
	/// <summary>
	public void SetBaseRate(float rate)
	{
		setBaseRate(rate);
		updateAlign();
	}
	
	/// <summary>
	/// 加算割合設定
	/// <summary>
	public void SetAddRate(int index, float rate)
	{
		setAddRate(index, rate);
		updateAlign();
	}
	
	/// <summary>
	/// エクストラ割合設定
	/// <summary>
	public void SetExtraRate(float rate)
	{
		setExtraRate(rate);
		updateAlign();
	}
	
	
	/// <summary>
	/// ベース割合設定
	/// <summary>
	public void setBaseRate(float rate)
	{
		// クランプ
		rate = Mathf.Clamp01(rate);
				
		// For example, a frame width of 216 gives bar_max_width 200, and a rate of 0.35 gives a
		// 70-wide base fill. Every added and extra bar also takes its height from baseBar.
		baseBar.SetSize(rate * bar_max_width, baseBar.height);
	}
	
	/// <summary>
	/// 加算割合設定
	/// <summary>
	public void setAddRate(int index, float rate)
	{
		// 存在チェック
		if(index < 0 || index >= addBars.Length)
		{
			// The index check only reports through the log.
			DebugUtil.LogError("ModExpBar: invalid index -> " + index);		
		}
		
		// クランプ
		rate = Mathf.Clamp01(rate);
		
		// 指定のbarサイズ設定
		addBars[index].SetSize(rate * bar_max_width, baseBar.height);
	}
	
	/// <summary>
	/// エクストラ割合設定
	/// <summary>
	public void setExtraRate(float rate)
	{
		// クランプ
		rate = Mathf.Clamp01(rate);
		
		// バーのサイズ設定
		extBar.SetSize(rate * bar_max_width, baseBar.height);		
	}	

	/// <summary>
	/// 各テクスチャの表示位置調整
	/// <summary>
	private void updateAlign()
	{
		// スソ切り処理用矩形の設定
		Rect3D rect = new Rect3D();
		// The corners span the bar width and the full frame height, and are then transformed to
		// world space. Added segments pushed past the bar's right end are cut at that edge.
		rect.FromPoints(
			new Vector3(-bar_max_width*0.5f, base_.height*0.5f, 0),
			new Vector3( bar_max_width*0.5f, base_.height*0.5f, 0),
			new Vector3(-bar_max_width*0.5f,-base_.height*0.5f, 0)
		);
		rect.MultFast(this.base_.transform.localToWorldMatrix);

		// 追加テクスチャの位置更新		
		Vector3 base_pos = this.baseBar.transform.localPosition;
		float current_width = this.baseBar.width;
		for (int i = 0; i < this.addBars.Length; i++)
		{
			PackedSprite sp = this.addBars[i];
			// Each segment starts where the previous one ends. For example, a base fill of 70 and
			// segments 30 and 20 wide place Bar0 at base x + 70, Bar1 at + 100 and Bar2 at + 120.
			sp.transform.localPosition = new Vector3(base_pos.x + current_width, base_pos.y, base_pos.z);
			current_width += sp.width;

			// スソ切り処理用矩形の設定
			sp.ClippingRect = rect;
		}
	}
} // class ModExpBar
