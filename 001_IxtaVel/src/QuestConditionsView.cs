/*
 * Shows a window listing a quest's conditions with their progress counts, plus a time-limit area.
 * Unmet conditions (num < denom) are listed ahead of met ones. In TRYING mode with limit set, a
 * LimitCounter prefab is started from limit_sec; without limit, a fixed text is shown, and RESULT
 * mode leaves the area blank. CreateItem picks each row's status from the mode and the open flag,
 * then forces COMPLETE once the count is met.
 */
using UnityEngine;
using System.Linq;

public class QuestConditionsView : ViewBase
{
	public class Param
	{
		public class Condition
		{
			public string summary;
			public int    num;
			public int    denom;
			public bool   open;
			public bool   goal;
		}

		public string    title;
		public uint      limit_sec;
		public bool      limit;
		public TYPE      type;
		public Condition[] conditions;
	}

	// 使用遷部.
	public enum TYPE
	{
		TRYING = 0, // 挑戦時に使用する.
		RESULT,     // 挑戦結果で使用する.
	}

	// テキストID.
	const uint TEXT_ID_LIMIT_TIME_NONE = 786460u;

	// プリハブ.
	[SerializeField] Object		m_prefabItem	= null;
	[SerializeField] Object		m_prefabCounter	= null;

	// ウインドウ表示.
	public void Show(Param param)
	{
		foreach (Transform child in gameObject.transform) {
			  child.gameObject.SetActive(true);
		}
		gameObject.SetActive(true);

		{
			SpriteText title = transform.FindChild("TitleText").GetComponent<SpriteText>();
			title.Text =  param.title != null ? param.title : string.Empty;
			
			// 条件項目のリストを作成.
			UIScrollList items = transform.FindChild("MenuList").GetComponent<UIScrollList>();
			if( param.conditions != null )
			{
				// 条件を満たしていない項目を先に表示する.
				var not_yet = param.conditions.Where((cnd) => cnd.num < cnd.denom);
				var done = param.conditions.Where((cnd) => cnd.num >= cnd.denom);
				foreach (var cnd in not_yet) {
					items.AddItem(CreateItem(cnd, param.type));
				}
				foreach (var cnd in done) {
					items.AddItem(CreateItem(cnd, param.type));
				}
			}
			items.RepositionItems();
			
			// 制限時間付きの場合はカウンタを表示する.
			SpriteText limit = transform.FindChild("LimitText").GetComponent<SpriteText>();
			// RESULT is checked first, so its limit and limit_sec are ignored.
			if( param.type == TYPE.RESULT ){
				limit.Text = string.Empty;
			}
			else if( param.limit ){
				limit.Text = string.Empty;
				GameObject anchor_limit_counter = transform.FindChild("AnchorLimitCounter").gameObject;
				GameObject obj = Instantiate( m_prefabCounter ) as GameObject;
				GameObjectUtil.Attatch( obj, anchor_limit_counter );

				LimitCounter counter = obj.GetComponent<LimitCounter>();
				counter.SetCount( param.limit_sec );
			}
			else {
				limit.Text = TextResource.GetText(TEXT_ID_LIMIT_TIME_NONE);
			}
		}
	}

	// ウインドウ非表示.
	public void Hide()
	{
		gameObject.SetActive(false);
		NotifyUIEvent(UI_EVENT.CLOSE);
	}

	GameObject CreateItem(Param.Condition cnd, TYPE type )
	{
		GameObject item = Instantiate(m_prefabItem) as GameObject;

		// 項目のセットアップ.
		QuestConditionItem qci = item.GetComponent<QuestConditionItem>();
		qci.SetSummary(cnd.summary);
		qci.SetNums(cnd.num, cnd.denom);

		// 状態の表示切り替え.
		var status = QuestConditionItem.STATUS.COMPLETE;
		// Example: in TRYING mode an open condition is ONGOING and a closed one is NEXT; in RESULT
		// mode an open one becomes FAILURE.
		switch (type) {
		case TYPE.TRYING:
			status = (cnd.open) ? QuestConditionItem.STATUS.ONGOING : QuestConditionItem.STATUS.NEXT;
			break;
		case TYPE.RESULT:
			status = (cnd.open) ? QuestConditionItem.STATUS.FAILURE : QuestConditionItem.STATUS.NEXT;
			break;
		}

		// ちゃんと数値に従った状態になるよう上書きする.
		if (cnd.num >= cnd.denom) {
			status = QuestConditionItem.STATUS.COMPLETE;
		}

		qci.SetStatus(status);
		qci.SetGoal(cnd.goal);

		return item;
	}

	private void OnTappedClose()
	{
		Sound.PlaySe("SE_SYS_TOUCH", 0f); // SE＜戻る＞
		NotifyUIEvent(UI_EVENT.TAP_CLOSE);
	}
}
