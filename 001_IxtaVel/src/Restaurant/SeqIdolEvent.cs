namespace Restaurant
{
	/// <summary>
	/// アイコンを出しているアイドルをタップした時: イベント (eventId &gt; 0) ならそのスクリプトを,
	/// スキンシップ (eventId == -1) ならスキンシップを始める. どちらもシーンを切り替えるので 1 フレームで終わる.
	/// </summary>
	public class SeqIdolEvent : Sequence
	{
		private const int SKINSHIP_EVENT_ID = -1;

		private CustomerBase m_customer;

		public SeqIdolEvent(CustomerBase customer)
		{
			m_customer = customer;
		}

		public override bool Update()
		{
			if (m_customer == null || m_customer.CustomerInfo == null || floorMaster == null) {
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
				param.friendship = (int)UserData.GetIdolTension(idol_id);
				floorMaster.StartSkinship(param);
			}
			return true;
		}
	}
}
