/*
 * Handles a tap on an idol showing an icon. It clears the icon, then starts a positive eventId's
 * script straight away. For eventId -1 it sends START_SKINSHIP and keeps running until the reply,
 * starting skinship only if the server accepted. Other eventId values just clear the icon.
 */
namespace Restaurant
{
	/// <summary>
	/// アイコンを出しているアイドルをタップした時: イベント (eventId &gt; 0) ならそのスクリプトを,
	/// スキンシップ (eventId == -1) ならサーバへ開始を伝えて (START_SKINSHIP) スキンシップを始める.
	/// どちらもシーンを切り替える.
	/// </summary>
	public class SeqIdolEvent : Sequence
	{
		private const int SKINSHIP_EVENT_ID = -1;

		private CustomerBase m_customer;
		private Sequence m_request;		// START_SKINSHIP
		private GameWork.ScriptParamForSkinship m_skinship;

		public SeqIdolEvent(CustomerBase customer)
		{
			m_customer = customer;
		}

		public override bool Update()
		{
			// Missing customer data or a missing floor ends the sequence without clearing the
			// icon.
			if (m_customer == null || m_customer.CustomerInfo == null || floorMaster == null) {
				return true;
			}
			// Later calls only drive the request; the callback sets m_skinship only on error 0, so
			// a rejected start just ends.
			if (m_request != null) {
				if (!m_request.Update()) {
					return false;
				}
				m_request = null;
				if (m_skinship != null) {
					floorMaster.StartSkinship(m_skinship);
				}
				return true;
			}

			CustomerInfo info = m_customer.CustomerInfo;
			int idol_id = info.idolId;
			// アイコンは一度きり
			info.pop_icon = false;

			if (info.eventId > 0) {
				IxtaVel.IdolEventInfo event_info = RestaurantWork.Instance.GetIdolEventInfo(idol_id);
				if (event_info.id <= 0) {
					DebugUtil.LogError("SeqIdolEvent: no event for idol " + idol_id);
					return true;
				}
				floorMaster.StartEvent(event_info);
			} else if (info.eventId == SKINSHIP_EVENT_ID) {
				var param = new GameWork.ScriptParamForSkinship();
				param.idolId = idol_id;
				param.scriptName = RestaurantWork.Instance.GetIdolEventInfo(idol_id).script;
				// Tension is truncated to int for the script.
				param.friendship = (int)UserData.GetIdolTension(idol_id);
				StartSkinship(param);
				// False keeps Update being called so the request can run.
				return false;
			}
			return true;
		}

		/// <summary>
		/// スキンシップ開始をサーバへ送り, 受け付けられたら始める
		/// </summary>
		private void StartSkinship(GameWork.ScriptParamForSkinship param)
		{
			int handle = CommunicateManager.StartCreateRequest();
			var reqdata = new System.Collections.Generic.Dictionary<string, object>();
			reqdata.Add("cid", param.idolId);
			CommunicateManager.AddRequest(handle, IxtaVel.Communicate.START_SKINSHIP, reqdata);
			CommunicateManager.SetCallback(handle, new CommunicateManager.StartSkinshipCallback(delegate(uint error) {
				if (error == 0) {
					m_skinship = param;
				}
			}));
			m_request = new SeqRequesting(CommunicateManager.FinishCreateRequest(handle, false));
		}
	}
}
