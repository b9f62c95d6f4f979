/*
 * Sizes a UIScrollList's viewable area from the given width and height, and stretches its scroll
 * bar to the same height. It places the scroll bar beside the list and keeps a copy of the
 * settings for GetParam.
 */
using UnityEngine;


/// <summary>
/// モジュール：スクロールリスト
/// </summary>
public class ModScrollList : ModuleBase {
	public class Param {
		public float width;
		public float height;
		public float space;

		public Param() {

		}

		public Param(Param param)
		{
			this.width = param.width;
			this.height = param.height;
			this.space = param.space;
		 }
	}

	private UIScrollList	m_scrollList;
	private Param			m_param;

	public UIScrollList ScrollList {
		get { return m_scrollList; }
	}

	public Param GetParam() {
		return m_param;
	}

	//=========================================================================
	//	シーケンス
	//=========================================================================
	void Awake() {
		m_scrollList = GetComponentInChildren<UIScrollList>();
	}

	/// <summary>
	/// セットアップ
	/// </summary>
	public override void Init(System.Object param) {
		Param parameter = param as Param;

		// The copy is taken even when no list is found; Width and Height are set only when both
		// the list and the scroll bar exist.
		m_param = new Param(parameter);

		if (m_scrollList == null)
			return;

		// 並び幅を更新
		m_scrollList.viewableArea.x = parameter.width;
		m_scrollList.viewableArea.y = parameter.height;
		m_scrollList.RepositionItems();

		UIScrollBar scrollBar = m_scrollList.slider;
		if (scrollBar == null)
			return;

		// スクロールバーを更新
		scrollBar.SetSize(parameter.height, scrollBar.height);

		// 隣接
		scrollBar.transform.localPosition = new Vector3(this.transform.localPosition.x
				+ 0.5f * (parameter.width + scrollBar.height)
				+ parameter.space,
				scrollBar.transform.localPosition.y,
				scrollBar.transform.localPosition.z);

		// The bar's height serves as its thickness beside the list. With a width of 400, a bar 20
		// high and a space of 4, the bar sits 214 to the right of this module's x, and Width is
		// 420, which leaves out the space.
		Width = parameter.width + scrollBar.height;
		Height = parameter.height;

		if (m_scrollList != null) {
			m_scrollList.UpdateCamera();
		}
	}

	/// <summary>
	/// アクティブ状態になる直前
	/// </summary>
	void OnEnable() {
		if (m_scrollList != null) {
			m_scrollList.UpdateCamera();
		}
	}
}
