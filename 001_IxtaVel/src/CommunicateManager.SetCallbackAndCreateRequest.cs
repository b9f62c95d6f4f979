/*
 * Builds outgoing server requests in a fixed-size ring of CommunicateRequest slots, which the
 * static methods reach through s_Instance. A caller gets a slot index from StartCreateRequest.
 * With that index it attaches communications through AddRequest and registers typed result
 * handlers through the SetCallback overloads. It then calls FinishCreateRequest to get the slot's
 * RequestData. Without an instance, the static methods do nothing or return -1, false or null. An
 * index stays usable only until FinishCallback clears its slot or the ring wraps back onto it.
 */
using System.Collections.Generic;
using UnityEngine;
using IxtaVel;

/// <summary>
/// 通信管理クラス
/// </summary>
public partial class CommunicateManager
{
	#region コールバック登録

	#region デイリーレシピデータ取得

	/// <summary>
	/// デイリーレシピデータ取得のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, GetRecipeListCallback callback)
	{
		// Registers the recipe-list handler on the request in slot nIndex. The three tests run
		// left to right and stop at the first failure, so the array is never indexed with a
		// negative or too-large value. An empty slot is also skipped: it was never started, or
		// FinishCallback has already cleared it. This overload is private, so only code inside
		// CommunicateManager can register this handler type through it.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			// The handler is handed to the CommunicateRequest object and not kept by the manager.
			// Once the slot is cleared or overwritten, the manager no longer references that
			// object or its handlers.
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	#endregion

	#region 家具データ取得

	/// <summary>
	/// 家具データ取得のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, GetFurnitureListCallback callback)
	{
		// The guard accepts an index from 0 to COMMUNICATE_RING_BUFFER_SIZE - 1 whose slot still
		// holds a request. Any other index returns without a trace, because the method has no
		// return value.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			// The compiler picks the overload from the delegate's static type, so
			// GetFurnitureListCallback reaches the matching CommunicateRequest.SetCallback.
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// 家具データ取得のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, GetFurnitureListCallback callback)
	{
		// Forwards to the single instance. If Initialize has not yet produced one, the
		// registration is dropped and the caller cannot tell.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region レイアウトデータ取得

	/// <summary>
	/// レイアウトデータ取得のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, GetLayoutDataCallback callback)
	{
		// An index stays valid only until the ring wraps. After COMMUNICATE_RING_BUFFER_SIZE
		// further StartCreateRequest calls, the same slot holds a new request. This test cannot
		// tell the two apart, so a handler given an old index attaches to the newer request.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// レイアウトデータ取得のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, GetLayoutDataCallback callback)
	{
		// A bare null literal as the callback matches every delegate-typed SetCallback overload
		// equally and will not compile. A typed variable holding null picks this overload.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region レイアウトデータ更新

	/// <summary>
	/// レイアウトデータ更新のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, PutLayoutDataCallback callback)
	{
		// Example: index -1, which StartCreateRequest returns when no instance exists, fails the
		// first test and nothing happens. A failed start followed by SetCallback therefore does
		// not throw.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// レイアウトデータ更新のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, PutLayoutDataCallback callback)
	{
		// Same forwarding pattern as every public SetCallback. The public method is static, while
		// the real work needs the instance-owned buffer.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region 保存レイアウトデータ一覧取得

	/// <summary>
	/// 保存レイアウトデータ一覧取得のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, GetLayoutDataSaveLoadCallback callback)
	{
		// Registration only succeeds while the slot is occupied. That window runs from
		// StartCreateRequest creating the CommunicateRequest until FinishCallback clears it or a
		// later StartCreateRequest replaces it.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// 保存レイアウトデータ一覧取得のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, GetLayoutDataSaveLoadCallback callback)
	{
		// Returns nothing, so a missing instance, a bad index and an empty slot all look the same
		// to the caller.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region 保存レイアウトデータ保存

	/// <summary>
	/// 保存レイアウトデータ保存のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, PutLayoutDataSaveLoadCallback callback)
	{
		// This test is the same range-and-null check used by addRequest and finishCreateRequest.
		// An index accepted here is accepted by those methods for as long as the slot is
		// unchanged.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// 保存レイアウトデータ保存のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, PutLayoutDataSaveLoadCallback callback)
	{
		// No check is made on the callback value itself. Whatever is passed, null included, goes
		// straight to the request's SetCallback.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region レイアウト保存スロット解除予約

	/// <summary>
	/// レイアウト保存スロット解除予約のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, ReserveUnlockLayoutSaveSlotCallback callback)
	{
		// The manager imposes no order between registering handlers and adding communications.
		// These methods only need the slot to exist, so both can happen in any order before
		// FinishCreateRequest.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// レイアウト保存スロット解除予約のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, ReserveUnlockLayoutSaveSlotCallback callback)
	{
		// Calls made before Initialize are lost, and calling Initialize later does not replay
		// them.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region レイアウト保存スロット解除確定

	/// <summary>
	/// レイアウト保存スロット解除確定のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, ConfirmUnlockLayoutSaveSlotCallback callback)
	{
		// The reserve and confirm steps for unlocking a layout save slot have separate handler
		// types. Each is registered on whichever slot index the caller passes, so the two can live
		// on the same request or on different ones.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// レイアウト保存スロット解除確定のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, ConfirmUnlockLayoutSaveSlotCallback callback)
	{
		// Delegates to the instance method of the same name in lower-case form. The public and
		// private overloads differ only in static-ness and in the missing range check here.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region アイドルサポートポイント値変更通知

	/// <summary>
	/// アイドルサポートポイント値変更通知のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, NotifyIdolSupportPointCallback callback)
	{
		// Out-of-range indexes never reach the array: for example, with a ring of size 8, index 8
		// fails the second test and index -3 fails the first.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// アイドルサポートポイント値変更通知のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, NotifyIdolSupportPointCallback callback)
	{
		// The manager stores no extra state for notification handlers. This wrapper and its
		// private partner only route the delegate to the slot's request.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region ステージクエストデータ一覧取得

	/// <summary>
	/// ステージクエストデータ一覧取得のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, GetStageQuestListCallback callback)
	{
		// Short-circuit evaluation matters here. Swapping the order of the tests would read
		// m_communicateRequestBuffer[nIndex] before the range was known to be valid.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// ステージクエストデータ一覧取得のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, GetStageQuestListCallback callback)
	{
		// The public wrapper adds only the instance check; range and slot checks happen in the
		// private overload.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region ステージデータ取得

	/// <summary>
	/// ステージデータ取得のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, GetStageDataCallback callback)
	{
		// A slot emptied by FinishCallback reads as null. Registering a stage-data handler after
		// the request has finished is therefore ignored, not queued for a later request.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// ステージ取得のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, GetStageDataCallback callback)
	{
		// Forwards to the private overload for GetStageDataCallback, with the same silent
		// behaviour when there is no instance.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region ステージクエスト開始通知

	/// <summary>
	/// ステージクエスト開始通知のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, NotifyStageQuestStartCallback callback)
	{
		// The start and end notifications have separate handler types, so one request slot can
		// carry both if the caller registers both with the same index.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// ステージクエスト開始通知のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, NotifyStageQuestStartCallback callback)
	{
		// No instance means no registration; the delegate is simply discarded.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region ステージクエスト終了通知

	/// <summary>
	/// ステージクエスト終了通知のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, NotifyStageQuestEndCallback callback)
	{
		// Same validation as the start-notification overload above. The only difference is the
		// delegate type passed to the request.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// ステージクエスト終了通知のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, NotifyStageQuestEndCallback callback)
	{
		// Forwards unchanged; see the private overload for the index and slot rules.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region ステージクエスト開始予約

	/// <summary>
	/// ステージクエスト開始予約のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, ReserveStageQuestStartCallback callback)
	{
		// A reservation handler registered on a slot that a later StartCreateRequest has
		// overwritten ends up on that newer request. Keep the index only for the current build
		// sequence.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// ステージクエスト開始予約のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, ReserveStageQuestStartCallback callback)
	{
		// Static access lets callers register without holding a CommunicateManager reference; the
		// single s_Instance supplies the buffer.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region システムデータ取得

	/// <summary>
	/// システムデータ取得のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, GetSystemDataCallback callback)
	{
		// The system-data handler follows the same rules as the others: valid range, occupied
		// slot, otherwise no effect.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// システムデータ取得のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, GetSystemDataCallback callback)
	{
		// Forwards to the instance; silent when s_Instance is null.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region テーマ料理設定データ取得

	/// <summary>
	/// テーマ料理設定データ取得のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, GetThemeCookingSettingDataCallback callback)
	{
		// The theme-cooking setting handler is attached only to an existing request. There is no
		// fallback slot and no creation of a request here.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// テーマ料理設定データ取得のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, GetThemeCookingSettingDataCallback callback)
	{
		// Same wrapper shape as the other public SetCallback methods.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region テーマ料理イベント情報取得

	/// <summary>
	/// テーマフェス情報取得のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, GetThemeCookingEventInfoCallback callback)
	{
		// The event-info handler is routed through the generic guard. No type-specific checks are
		// made by the manager for any handler kind.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// テーマ料理イベント情報取得のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, GetThemeCookingEventInfoCallback callback)
	{
		// Forwards the event-info handler when an instance exists.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region テーマフェスボスフェーズ撃破通知

	/// <summary>
	/// テーマフェスボスフェーズ撃破通知のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, NotifyThemeCookingBossDefeatCallback callback)
	{
		// Boss defeat and boss entry use distinct delegate types, so overload resolution keeps
		// them apart even if their signatures look alike.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// テーマフェスボスフェーズ撃破通知のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, NotifyThemeCookingBossDefeatCallback callback)
	{
		// Drops the registration when no instance exists.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region テーマフェスボスフェーズ挑戦通知

	/// <summary>
	/// テーマフェスボスフェーズ挑戦通知のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, NotifyThemeCookingBossEnterCallback callback)
	{
		// Same three-part guard: lower bound, upper bound, occupied slot.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// テーマフェスボスフェーズ挑戦通知のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, NotifyThemeCookingBossEnterCallback callback)
	{
		// Forwards the boss-entry handler to the instance.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region ユーザーデータ簡易取得

	/// <summary>
	/// ユーザーデータ簡易取得のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, GetSimpleUserDataCallback callback)
	{
		// The simple user-data handler and the full user-data handler further below are different
		// delegate types and reach different request overloads.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// ユーザーデータ簡易取得のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, GetSimpleUserDataCallback callback)
	{
		// Forwards when an instance exists.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region フレンド一覧取得

	/// <summary>
	/// フレンド一覧取得のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, GetFriendListCallback callback)
	{
		// The friend-list handler follows the common rule. A stale or invalid index is ignored,
		// not reported.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// フレンド一覧取得のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, GetFriendListCallback callback)
	{
		// Silent no-op without an instance.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region ブラックリスト一覧取得

	/// <summary>
	/// ブラックリスト一覧取得のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, GetBlackListCallback callback)
	{
		// The blacklist-list handler is attached only to a live slot.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// ブラックリスト一覧取得のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, GetBlackListCallback callback)
	{
		// Forwards the blacklist-list handler.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region 足跡一覧取得

	/// <summary>
	/// 足跡一覧取得のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, GetFootprintListCallback callback)
	{
		// The footprint-list handler is routed like the others; the manager does not inspect the
		// delegate.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// 足跡一覧取得のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, GetFootprintListCallback callback)
	{
		// Same static forwarding.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region 最近アクティブなユーザー取得

	/// <summary>
	/// 最近アクティブなユーザー取得のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, GetActiveUserListCallback callback)
	{
		// The active-user-list handler is attached to the slot's request when the index is in
		// range and the slot is occupied.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// 最近アクティブなユーザー取得のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, GetActiveUserListCallback callback)
	{
		// Forwards when s_Instance is set.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region 有限アイテム所持数リスト取得

	/// <summary>
	/// 有限アイテム所持数リスト取得のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, GetPossessionFiniteItemListCallback callback)
	{
		// Registration for the finite-item possession list. Empty or out-of-range slots are
		// skipped.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// 有限アイテム所持数リスト取得のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, GetPossessionFiniteItemListCallback callback)
	{
		// Forwards to the instance overload.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region 他ユーザーのユーザーデータ取得

	/// <summary>
	/// 他ユーザーのユーザーデータ取得のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, GetOthersUserDataCallback callback)
	{
		// The other-user data handler goes to the slot's request under the same guard.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// 他ユーザのユーザーデータ取得のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, GetOthersUserDataCallback callback)
	{
		// Forwards; no effect before Initialize.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region フレンド申請一覧取得

	/// <summary>
	/// フレンド申請一覧取得のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, GetFriendOfFriendListCallback callback)
	{
		// Attaches the GetFriendOfFriendListCallback handler to the slot under the common guard.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// フレンド申請一覧取得のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, GetFriendOfFriendListCallback callback)
	{
		// Forwards the handler unchanged.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region 料理を食べさせる

	/// <summary>
	/// 料理を食べさせるのコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, NotifyEatFoodCallback callback)
	{
		// The eat-food notification handler is attached only while the slot holds a request.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// 料理を食べさせるのコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, NotifyEatFoodCallback callback)
	{
		// Silent when there is no instance.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region フレンド解除

	/// <summary>
	/// フレンド解除のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, ReleaseFriendListCallback callback)
	{
		// Guarded registration for releasing a friend.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// フレンド解除のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, ReleaseFriendListCallback callback)
	{
		// Forwards the release handler.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region フレンドエントリー申請受諾

	/// <summary>
	/// フレンドエントリー申請受諾のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, ApprovalFriendPendingCallback callback)
	{
		// Approval and rejection of a pending friend entry each have their own handler type and
		// overload.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// フレンドエントリー申請受諾のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, ApprovalFriendPendingCallback callback)
	{
		// Forwards the approval handler.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region フレンドエントリー申請拒否

	/// <summary>
	/// フレンドエントリー申請拒否のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, RejectionFriendPendingCallback callback)
	{
		// Guarded registration for the rejection handler.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// フレンドエントリー申請拒否のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, RejectionFriendPendingCallback callback)
	{
		// Forwards the rejection handler.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region フレンドエントリー解除

	/// <summary>
	/// フレンドエントリー解除のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, CancelFriendEntryCallback callback)
	{
		// Guarded registration for cancelling a friend entry.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// フレンドエントリー解除のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, CancelFriendEntryCallback callback)
	{
		// Forwards the cancel handler.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region フレンドエントリー申請

	/// <summary>
	/// フレンドエントリー申請のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, PetitionFriendEntryCallback callback)
	{
		// Guarded registration for petitioning a friend entry.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// フレンドエントリー申請のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, PetitionFriendEntryCallback callback)
	{
		// Forwards the petition handler.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region ブラックリスト登録

	/// <summary>
	/// ブラックリスト登録のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, AddBlackListCallback callback)
	{
		// Adding to the blacklist and releasing from it use separate overloads with the same
		// guard.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// ブラックリスト登録のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, AddBlackListCallback callback)
	{
		// Forwards the add-to-blacklist handler.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region ブラックリスト解除

	/// <summary>
	/// ブラックリスト解除のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, ReleaseBlackListCallback callback)
	{
		// Guarded registration for the blacklist release handler.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// ブラックリスト解除のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, ReleaseBlackListCallback callback)
	{
		// Forwards the release handler.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region ユーザーデータ取得

	/// <summary>
	/// ユーザーデータ取得のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, GetUserDataCallback callback)
	{
		// The full user-data handler is attached to the slot's request under the same checks.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// ユーザデータ取得のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, GetUserDataCallback callback)
	{
		// Forwards the user-data handler.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region 初回ユーザーデータ作成

	/// <summary>
	/// 初回ユーザーデータ作成のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, CreateUserDataCallback callback)
	{
		// User-data creation uses its own handler type. It is registered like every other handler,
		// with no special ordering enforced by the manager.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// 初回ユーザデータ作成のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, CreateUserDataCallback callback)
	{
		// Forwards the creation handler.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region プロフィールデータ変更

	/// <summary>
	/// プロフィールデータ変更のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, ChangeProfileDataCallback callback)
	{
		// Guarded registration for the profile-change handler.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// プロフィールデータ変更のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, ChangeProfileDataCallback callback)
	{
		// Forwards the profile-change handler.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region フレンドエントリー申請一覧取得

	/// <summary>
	/// フレンド中一覧取得のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, GetFriendEntryListCallback callback)
	{
		// The GetFriendEntryListCallback overload follows the shared guard.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// フレンド中一覧取得のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, GetFriendEntryListCallback callback)
	{
		// Forwards the handler.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region フレンド申請中一覧取得

	/// <summary>
	/// フレンドエントリー申請中一覧取得のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, GetFriendPendingListCallback callback)
	{
		// The GetFriendPendingListCallback overload follows the shared guard.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// フレンドエントリー申請中一覧取得のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, GetFriendPendingListCallback callback)
	{
		// Forwards the handler.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region 記録一覧取得

	/// <summary>
	/// 記録一覧取得のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, GetRecordListCallback callback)
	{
		// Guarded registration for the record-list handler.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// 記録一覧取得のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, GetRecordListCallback callback)
	{
		// Forwards the record-list handler.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region プレゼント一覧取得

	/// <summary>
	/// プレゼント一覧取得のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, GetUserPresentListCallback callback)
	{
		// Guarded registration for the present-list handler.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// プレゼント一覧取得のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, GetUserPresentListCallback callback)
	{
		// Forwards the present-list handler.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region プレゼント受取

	/// <summary>
	/// プレゼント受取のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, ReceiveUserPresentCallback callback)
	{
		// Single-present receipt. The all-at-once reserve and receive handlers below are separate
		// overloads.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// プレゼント受取のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, ReceiveUserPresentCallback callback)
	{
		// Forwards the receipt handler.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region 有限アイテム使用確認

	/// <summary>
	/// 有限アイテム使用確認のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, UseFiniteItemConfirmCallback callback)
	{
		// Item-use confirm and reserve each have a general form and a stage-quest try-count reset
		// form. That makes four handler types, each with its own overload.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// 有限アイテム使用確認のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, UseFiniteItemConfirmCallback callback)
	{
		// Forwards the confirm handler.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region 有限アイテム使用予約

	/// <summary>
	/// 有限アイテム使用予約のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, UseFiniteItemReserveCallback callback)
	{
		// Guarded registration for the item-use reserve handler.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// 有限アイテム使用予約のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, UseFiniteItemReserveCallback callback)
	{
		// Forwards the reserve handler.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region 所持家具リスト取得

	/// <summary>
	/// 所持家具リスト取得のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, GetPossessionFurnitureListCallback callback)
	{
		// Guarded registration for the owned-furniture list handler.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// 所持家具リスト取得のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, GetPossessionFurnitureListCallback callback)
	{
		// Forwards the owned-furniture handler.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region プレゼント一括受取予約

	/// <summary>
	/// プレゼント一括受取予約のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, ReserveUserPresentAllCallback callback)
	{
		// Guarded registration for reserving receipt of all presents.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// プレゼント一括受取予約のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, ReserveUserPresentAllCallback callback)
	{
		// Forwards the reserve-all handler.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region プレゼント一括受取

	/// <summary>
	/// プレゼント一括受取のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, ReceiveUserPresentAllCallback callback)
	{
		// Guarded registration for receiving all presents.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// プレゼント一括受取のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, ReceiveUserPresentAllCallback callback)
	{
		// Forwards the receive-all handler.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region ステージクエスト開始回数リセット使用確認

	/// <summary>
	/// ステージクエスト開始回数リセット使用確認のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, UseFiniteItemConfirmForResetStageQuestTryCountCallback callback)
	{
		// Guarded registration for the try-count reset confirm handler.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// ステージクエスト開始回数リセット使用確認のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, UseFiniteItemConfirmForResetStageQuestTryCountCallback callback)
	{
		// Forwards the reset confirm handler.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#region ステージクエスト開始回数リセット使用予約

	/// <summary>
	/// ステージクエスト開始回数リセット使用予約のコールバック登録(CommunicateManager内部用)
	/// </summary>
	private void setCallback(int nIndex, UseFiniteItemReserveForResetStageQuestTryCountCallback callback)
	{
		// Guarded registration for the try-count reset reserve handler, the last handler type in
		// this set.
		if ((nIndex >= 0) && (nIndex < COMMUNICATE_RING_BUFFER_SIZE) && (m_communicateRequestBuffer[nIndex] != null)) {
			m_communicateRequestBuffer[nIndex].SetCallback(callback);
		}
	}

	/// <summary>
	/// ステージクエスト開始回数リセット使用予約のコールバック登録
	/// </summary>
	static public void SetCallback(int nIndex, UseFiniteItemReserveForResetStageQuestTryCountCallback callback)
	{
		// Forwards the reset reserve handler.
		if (s_Instance != null) {
			s_Instance.setCallback(nIndex, callback);
		}
	}

	#endregion

	#endregion

	/// <summary>
	/// 通信リクエスト生成開始
	/// </summary>
	static public int StartCreateRequest()
	{
		// Returns -1 when there is no instance. Every other method here rejects -1, so a build
		// sequence started before Initialize turns into no-ops, false and null.
		if (s_Instance != null) {
			return s_Instance.startCreateRequest();
		}

		return -1;
	}

	/// <summary>
	/// 通信リクエスト生成開始(CommunicateManager内部用)
	/// </summary>
	private int startCreateRequest()
	{
		// The cursor is advanced before use, so the returned slot is the one after the slot handed
		// out last time.
		m_nBufferCounter++;
		// The modulo keeps the cursor between 0 and COMMUNICATE_RING_BUFFER_SIZE - 1, the range
		// every other method accepts. Example with a size of 4: a counter of 3 becomes 4, and 4 %
		// 4 gives slot 0, so slot 0 is reused next.
		m_nBufferCounter = m_nBufferCounter % COMMUNICATE_RING_BUFFER_SIZE;
		// Replaces whatever the slot held, including a request that was never finished; the
		// manager keeps no reference to the old object. The new request is given its slot number
		// and FinishCallback, which clears a slot given that number.
		m_communicateRequestBuffer[m_nBufferCounter] = new CommunicateRequest(m_nBufferCounter, FinishCallback);
		// The caller must keep this index for the following AddRequest, SetCallback and
		// FinishCreateRequest calls on this request.
		return m_nBufferCounter;
	}

	/// <summary>
	/// 通信リクエスト追加
	/// </summary>
	static public bool AddRequest(int nIndex, IxtaVel.Communicate communicate)
	{
		if (s_Instance != null) {
			// The parameterless form passes an empty string-keyed dictionary rather than null, and
			// reuses the Dictionary<string, object> path.
			Dictionary<string, object> param = new Dictionary<string, object>();
			return s_Instance.addRequest(nIndex, communicate, param);
		}

		// false here means only that no instance exists.
		return false;
	}

	/// <summary>
	/// 通信リクエスト追加
	/// </summary>
	static public bool AddRequest(int nIndex, IxtaVel.Communicate communicate, Dictionary<string, object> param)
	{
		if (s_Instance != null) {
			// Forwards the caller's dictionary as is; the manager neither copies nor inspects it.
			return s_Instance.addRequest(nIndex, communicate, param);
		}

		// No instance gives false, the same as a bad index inside addRequest.
		return false;
	}

	/// <summary>
	/// 通信リクエスト追加(CommunicateManager内部用)
	/// </summary>
	private bool addRequest(int nIndex, IxtaVel.Communicate communicate, Dictionary<string, object> param)
	{
		// The range test runs before the array read, so -1 from a failed StartCreateRequest gives
		// false instead of throwing.
		if ((nIndex < 0) || (nIndex >= COMMUNICATE_RING_BUFFER_SIZE)) {
			return false;
		}

		// A null slot was never started, or has been cleared by FinishCallback. In that case
		// nothing is queued and the caller gets false.
		if (m_communicateRequestBuffer[nIndex] == null) {
			return false;
		}

		// Nothing here stops repeated calls on the same slot, and the parameters reach the
		// CommunicateRequest unchanged.
		m_communicateRequestBuffer[nIndex].AddRequest(communicate, param);
		// true means only that the slot existed and took the call. It is not a server result.
		return true;
	}

	/// <summary>
	/// 通信リクエスト追加
	/// </summary>
	static public bool AddRequest(int nIndex, IxtaVel.Communicate communicate, uint[] param)
	{
		if (s_Instance != null) {
			// The uint[] overload is chosen by the argument's static type and follows the same
			// path as the dictionary form.
			return s_Instance.addRequest(nIndex, communicate, param);
		}

		return false;
	}

	/// <summary>
	/// 通信リクエスト追加
	/// </summary>
	static public bool AddRequest(int nIndex, IxtaVel.Communicate communicate, Dictionary<uint, int> param)
	{
		if (s_Instance != null) {
			// Same forwarding for Dictionary<uint, int> parameters.
			return s_Instance.addRequest(nIndex, communicate, param);
		}

		return false;
	}

	/// <summary>
	/// 通信リクエスト追加(CommunicateManager内部用)
	/// </summary>
	private bool addRequest(int nIndex, IxtaVel.Communicate communicate, uint[] param)
	{
		// Same range check as the other addRequest overloads.
		if ((nIndex < 0) || (nIndex >= COMMUNICATE_RING_BUFFER_SIZE)) {
			return false;
		}

		// An empty slot gives false, as above.
		if (m_communicateRequestBuffer[nIndex] == null) {
			return false;
		}

		// Forwards the uint array to the request's matching AddRequest overload.
		m_communicateRequestBuffer[nIndex].AddRequest(communicate, param);
		return true;
	}

	/// <summary>
	/// 通信リクエスト追加(CommunicateManager内部用)
	/// </summary>
	private bool addRequest(int nIndex, IxtaVel.Communicate communicate, Dictionary<uint, int> param)
	{
		// Same range check for the Dictionary<uint, int> form.
		if ((nIndex < 0) || (nIndex >= COMMUNICATE_RING_BUFFER_SIZE)) {
			return false;
		}

		// An empty slot gives false.
		if (m_communicateRequestBuffer[nIndex] == null) {
			return false;
		}

		// Forwards the Dictionary<uint, int> unchanged.
		m_communicateRequestBuffer[nIndex].AddRequest(communicate, param);
		return true;
	}

	/// <summary>
	/// 通信リクエスト追加
	/// </summary>
	static public bool AddRequest(int nIndex, IxtaVel.Communicate communicate, string[] param)
	{
		if (s_Instance != null) {
			// Same forwarding for string[] parameters.
			return s_Instance.addRequest(nIndex, communicate, param);
		}

		return false;
	}

	/// <summary>
	/// 通信リクエスト追加(CommunicateManager内部用)
	/// </summary>
	private bool addRequest(int nIndex, IxtaVel.Communicate communicate, string[] param)
	{
		// Same range check for the string array form.
		if ((nIndex < 0) || (nIndex >= COMMUNICATE_RING_BUFFER_SIZE)) {
			return false;
		}

		// An empty slot gives false.
		if (m_communicateRequestBuffer[nIndex] == null) {
			return false;
		}

		// Forwards the string array unchanged.
		m_communicateRequestBuffer[nIndex].AddRequest(communicate, param);
		return true;
	}

	/// <summary>
	/// 通信リクエスト追加
	/// </summary>
	static public bool AddRequest(int nIndex, IxtaVel.Communicate communicate, Dictionary<string, object[]> param)
	{
		if (s_Instance != null) {
			// Same forwarding for Dictionary<string, object[]> parameters.
			return s_Instance.addRequest(nIndex, communicate, param);
		}

		return false;
	}

	/// <summary>
	/// 通信リクエスト追加
	/// </summary>
	private bool addRequest(int nIndex, IxtaVel.Communicate communicate, Dictionary<string, object[]> param)
	{
		// Same range check for the Dictionary<string, object[]> form.
		if ((nIndex < 0) || (nIndex >= COMMUNICATE_RING_BUFFER_SIZE)) {
			return false;
		}

		// An empty slot gives false.
		if (m_communicateRequestBuffer[nIndex] == null) {
			return false;
		}

		// Forwards the Dictionary<string, object[]> unchanged.
		m_communicateRequestBuffer[nIndex].AddRequest(communicate, param);
		return true;
	}

	/// <summary>
	/// 通信リクエスト生成終了
	/// </summary>
	static public RequestData FinishCreateRequest(int nIndex, bool isReboot = false)
	{
		if (s_Instance != null) {
			// isReboot defaults to false on this public method and is passed through as given.
			return s_Instance.finishCreateRequest(nIndex, isReboot);
		}

		// null here and from the private method covers three cases: no instance, a bad index and
		// an empty slot.
		return null;
	}

	/// <summary>
	/// 通信リクエスト生成終了(CommunicateManager内部用)
	/// </summary>
	private RequestData finishCreateRequest(int nIndex, bool isReboot)
	{
		// Rejects out-of-range indexes before reading the array.
		if ((nIndex < 0) || (nIndex >= COMMUNICATE_RING_BUFFER_SIZE)) {
			return null;
		}

		// A slot already cleared or never started yields null, not a RequestData.
		if (m_communicateRequestBuffer[nIndex] == null) {
			return null;
		}

		// The slot is not cleared here. It stays occupied until FinishCallback receives its index
		// or StartCreateRequest wraps around to it.
		return m_communicateRequestBuffer[nIndex].FinishCreateRequest(isReboot);
	}

	/// <summary>
	/// 通信終了コールバック
	/// </summary>
	public void FinishCallback(int nID)
	{
		// Out-of-range ids are ignored, so a bad id cannot throw. Once a slot is cleared,
		// SetCallback does nothing for that index, and AddRequest and FinishCreateRequest return
		// false and null.
		if ((nID >= 0) && (nID < COMMUNICATE_RING_BUFFER_SIZE)) {
			// Only the array entry is dropped; the CommunicateRequest object itself is not
			// touched.
			m_communicateRequestBuffer[nID] = null;
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	static public void Initialize()
	{
		// Creates the manager only when none exists, so repeated calls do nothing more. The new
		// object is not assigned here, and the static methods in this class work only once
		// s_Instance is non-null.
		if (s_Instance == null) {
			new CommunicateManager();
		}
	}
}
