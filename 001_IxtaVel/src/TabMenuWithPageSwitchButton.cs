/*
 * Tab menu that can add a page switch button above its scroll list. Showing the button shrinks the
 * list's viewable area by the button's height plus margins and moves the list down by half that
 * amount. UpdateScrollList then resizes and moves the scroll bar to match. Hiding destroys the
 * button and restores the saved area and position. Zero vectors mark the saved values as unset.
 */
using UnityEngine;

/// <summary>
/// タブメニュー.
/// ページ切り替えボタンを持つ
/// </summary>
class TabMenuWithPageSwitchButton : TabMenu
{
	/// <summary>
	/// Subtracted from the list height to size the scroll bar in UpdateScrollList.
	/// </summary>
	private const float SCROLL_BAR_WIDTH_MIRGIN = 15;
	/// <summary>
	/// Added to the list's y to place the scroll bar.
	/// </summary>
	private const float SCROLL_BAR_POS_MIRGIN = 6;

	private ModPageSwitchBtn m_modPageSwitchButton;
	private Vector3 m_vec3OriginScrollListPos;
	private Vector2 m_vec2OriginScrollListViewableArea;

	/// <summary>
	/// ページ切り替えボタン
	/// プロトタイプように、ページ切り替えボタンの有無によらず、
	/// 子オブジェクトに持たせる項目も外から確認できるように記述している。。。
	/// </summary>
	public ModPageSwitchBtn PageSwitchButton {
		get 
		{
			// Falls back to a child named "ModPageSwitchBtn" and caches it; once the field is set,
			// ShowPageSwitchButton creates nothing.
			if(m_modPageSwitchButton == null)
			{
				m_modPageSwitchButton = transform.FindChild ("ModPageSwitchBtn").GetComponent<ModPageSwitchBtn> ();
			}

			return m_modPageSwitchButton;
		}
	}
	
	/// <summary>
	/// ページ切り替えボタンを表示する
	/// </summary>
	public void ShowPageSwitchButton( float scrollItemWidth, Module.Handler handler = null )
	{
		if(m_modPageSwitchButton == null)
		{
			// スクロールリストの横幅と高さを取得(変更のみであることに注意)
			Vector2 scrollListViewableArea = ScrollList.viewableArea;

			if(m_vec2OriginScrollListViewableArea == Vector2.zero) 
			{
				m_vec2OriginScrollListViewableArea = scrollListViewableArea;
			}
			else
			{
				scrollListViewableArea = m_vec2OriginScrollListViewableArea;
			}
			// The saved area is then set to the list's current viewable area, which the button
			// placement below measures from.
			m_vec2OriginScrollListViewableArea = ScrollList.viewableArea;

			// ページと切り替えボタンの作成・初期化
			ModPageSwitchBtn.Param param = new ModPageSwitchBtn.Param ();
			param.width = scrollItemWidth;

			m_modPageSwitchButton = ModuleFactory.Create (Module.TYPE.PAGE_SWITCH_BUTTON, param, gameObject, handler) as ModPageSwitchBtn;
			// Init receives the same param that the factory was given.
			m_modPageSwitchButton.Init (param);

			float switchBtnSize = m_modPageSwitchButton.Height;
			float switchBtnUseSize = switchBtnSize + ModPageSwitchBtn.TOP_MIRGIN + ModPageSwitchBtn.UNDER_MIRGIN;

			// ページ切り替えボタンの配置
			Vector3 pos = ScrollList.transform.localPosition;
			// Places the button at the top of the list, TOP_MIRGIN below the upper edge.
			pos.y += 0.5f * (m_vec2OriginScrollListViewableArea.y - switchBtnSize) - ModPageSwitchBtn.TOP_MIRGIN;
			pos.z -= 0.1f;
			m_modPageSwitchButton.transform.localPosition = pos;

			// スクロールリストを縮める分の見切れ領域を算出、リストを移動
			scrollListViewableArea.y -= switchBtnUseSize;
			Vector3 pos2 = ScrollList.transform.localPosition;
			// Only the first call records the position; Vector3.zero means nothing is saved yet.
			if(m_vec3OriginScrollListPos == Vector3.zero)
			{
				m_vec3OriginScrollListPos = pos2;
			}
			pos2.y -= switchBtnUseSize / 2;
			ScrollList.transform.localPosition = pos2;

			UpdateScrollList(scrollListViewableArea.x, scrollListViewableArea.y, pos2.y);
		}
	}

	/// <summary>
	/// ページ切り替えボタンを非表示にする
	/// </summary>
	public void HidePageSwitchButton()
	{
		if(m_modPageSwitchButton != null)
		{
			Destroy (m_modPageSwitchButton.gameObject);
			m_modPageSwitchButton = null;
			// Restores the position and area, then zeroes both so the next show records them
			// again.
			ScrollList.transform.localPosition = m_vec3OriginScrollListPos;

			UpdateScrollList(m_vec2OriginScrollListViewableArea.x, m_vec2OriginScrollListViewableArea.y, m_vec3OriginScrollListPos.y);

			m_vec3OriginScrollListPos = Vector3.zero;
			m_vec2OriginScrollListViewableArea = Vector2.zero;
		}
	}

	/// <summary>
	/// ページ数のテキストを変更する
	/// </summary>
	public void SetPageNum(string text)
	{
		if( m_modPageSwitchButton != null )
		{
			m_modPageSwitchButton.SetPageNum(text);
		}
	}
	
	/// <summary>
	/// スクロールリストとバーの更新
	/// </summary>
	private void UpdateScrollList(float fWidth, float fHeight, float fPosY)
	{
		// Returns before the bar or camera is touched when there is no list; without a slider, the
		// camera is not updated either.
		if(ScrollList == null)
		{
			return;
		}

		//スクロールリスト更新
		ScrollList.viewableArea.x = fWidth;
		ScrollList.viewableArea.y = fHeight;
		ScrollList.RepositionItems();

		UIScrollBar scrollBar = ScrollList.slider;
		if(scrollBar == null)
		{
			return;
		}

		//スクロールバー更新
		scrollBar.SetSize(fHeight - SCROLL_BAR_WIDTH_MIRGIN, scrollBar.height);

		Vector3 newPos = scrollBar.transform.localPosition;
		newPos.y = fPosY + SCROLL_BAR_POS_MIRGIN;
		scrollBar.transform.localPosition = newPos;

		if(m_scrollList != null)
		{
			// Only reached when the list has a slider.
			m_scrollList.UpdateCamera();
		}
	}
}
