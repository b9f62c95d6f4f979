/*
 * Lower panel used while visiting another restaurant. The Show methods bring a named sub-panel
 * into m_mainPanel, and the choice from state comes from RestaurantManager flags. Each tap handler
 * sends one UI_EVENT to every registered handler, passing the argument stored with it, and then
 * plays the touch sound. Handlers are registered and removed through the dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 他の人のレストランを訪問中の下部パネル。タップを登録された全てのハンドラへ送る。
/// 　VisitFriendEntryPanel　　　：フレンドの店の前
/// 　VisitFriendMealPanel　　　　：フレンドの店で食事中
/// 　VisitFriendAfterMealPanel　：フレンドの店で食事のあと
/// 　VisitNonFriendPanel　　　　：店の中
/// </summary>
public class LowerVisitFriendPanel : MonoBehaviour {

	[SerializeField]
	UIPanelManager m_mainPanel;

	/// <summary>
	/// Each handler is stored with the argument that is passed back to it on every notification.
	/// </summary>
	Dictionary<UIHandler, object> m_dictHandlers = new Dictionary<UIHandler, object>();

	SoundPlayer m_sound = null;
	protected SoundPlayer Sound {
		get {
			if (m_sound == null) {
				// A GameObject named SoundPlayer has to exist when the first sound plays, because
				// the result of Find is used without a null check.
				m_sound = GameObject.Find("SoundPlayer").GetComponent<SoundPlayer>();
			}
			return m_sound;
		}
	}

	public void AddHandler(UIHandler handler, object arg) {
		// Dictionary.Add throws if the same handler is registered twice.
		m_dictHandlers.Add(handler, arg);
	}

	public void RemoveHandler(UIHandler handler) {
		// Removing a handler that is not registered does nothing.
		m_dictHandlers.Remove(handler);
	}

	/// <summary>
	/// フレンドの店の前のパネル
	/// </summary>
	public void ShowVisitFriendEntryPanel() {
		// The string has to match the name of a panel managed by m_mainPanel.
		m_mainPanel.BringIn("VisitFriendEntryPanel");
	}

	/// <summary>
	/// フレンドの店で食事中のパネル
	/// </summary>
	public void ShowVisitFriendMealPanel() {
		m_mainPanel.BringIn("VisitFriendMealPanel");
	}

	/// <summary>
	/// フレンドの店で食事を終えたあとのパネル
	/// </summary>
	public void ShowVisitFriendAfterMealPanel() {
		m_mainPanel.BringIn("VisitFriendAfterMealPanel");
	}

	/// <summary>
	/// 店の中のパネル
	/// </summary>
	public void ShowVisitNonFriendPanel() {
		m_mainPanel.BringIn("VisitNonFriendPanel");
	}

	/// <summary>
	/// 訪問の状態に合ったパネル：フレンドの店で食事を選ぶ前なら店の前、それ以外は店の中
	/// </summary>
	public void ShowVisitPanelFromState() {
		RestaurantManager mgr = RestaurantManager.Instance;
		// When no RestaurantManager exists, the non-friend panel is shown.
		if (mgr != null && mgr.IsFriendsShop && !mgr.VisitingEatSelected) {
			ShowVisitFriendEntryPanel();
		} else {
			ShowVisitNonFriendPanel();
		}
	}

	public void HideCurrentPanel() {
		m_mainPanel.Dismiss();
	}

	void NotifyListener(UI_EVENT ui_event) {
		// The pairs are copied first, so a handler can add or remove handlers while the loop runs.
		foreach (var handler in new List<KeyValuePair<UIHandler, object>>(m_dictHandlers)) {
			if (handler.Key != null) {
				handler.Key(this, ui_event, handler.Value);
			}
		}
	}

	void OnTappedVisit() {
		// Listeners are notified before the sound plays. The other tap handlers keep the same
		// order.
		NotifyListener(UI_EVENT.TAP_LOW_VISIT);
		Sound.PlaySe("SE_SYS_TOUCH");
	}

	void OnTappedEntry() {
		NotifyListener(UI_EVENT.TAP_VISIT_FRIEND_ENTRY);
		Sound.PlaySe("SE_SYS_TOUCH");
	}

	void OnTappedEat() {
		NotifyListener(UI_EVENT.TAP_VISIT_FRIEND_EAT);
		Sound.PlaySe("SE_SYS_TOUCH");
	}

	void OnTappedExit() {
		NotifyListener(UI_EVENT.TAP_VISIT_FRIEND_EXIT);
		Sound.PlaySe("SE_SYS_TOUCH");
	}

	void OnTappedFriendReturn() {
		NotifyListener(UI_EVENT.TAP_VISIT_FRIEND_RETURN);
		Sound.PlaySe("SE_SYS_TOUCH");
	}

	void OnTappedNonFriendReturn() {
		NotifyListener(UI_EVENT.TAP_VISIT_NONFRIEND_RETURN);
		Sound.PlaySe("SE_SYS_TOUCH");
	}
}
