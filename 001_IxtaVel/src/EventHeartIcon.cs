/*
 * Fills a row of heart icons from an idol's point value and, once that value has reached the
 * required cost, either resets the display or adds a countdown counter. SetIdol looks up the idol,
 * decides how many hearts to fill and whether to spawn the counter, then passes the count to
 * SetNum, which plays "Fill" or "Empty" on each icon.
 */
using UnityEngine;

//=======================================================================================
//イベント結果画面などで表示する、親愛アイコン
//=======================================================================================
public class EventHeartIcon : MonoBehaviour
{
	private const float COUNTER_SCALE = 0.8f;	//カウンタのスケール

	[SerializeField]
	private PackedSprite[] m_icons;

	// 制限時間カウンター用prefab
	[SerializeField]
	private Object m_prefabLimitCounter = null;

	private Idol.IdolInfo m_idol;


	public void SetIdol(int idol_id)
	{
		m_idol = IdolWork.GetIdolInfo(idol_id);
		if (m_idol == null) return;

		// 次のLvに必要な親愛ポイントを取得
		int spRemain = m_idol.sk_param;
		// The idol's points are compared against this cost; below it the hearts simply show the
		// points and no counter appears.
		int max	= RestaurantWork.Instance.getNPCParamCost(IxtaVel.NPC_PARAM_COST_KIND.NPCK_IDOL_EVENT_SP);

		// 制限時間を超えている場合
		bool isTimeOver = TimeUtil.GetNowTime() > m_idol.sk_local_timer;

		if(m_idol.sk_param >= max)
		{
			// When the timer has passed, the full gauge is shown as empty; otherwise the hearts
			// stay full and a counter is added.
			if(isTimeOver)
			{
				// 親愛ゲージを0に戻す
				spRemain = 0;
			}
			else
			{
				//時間内はMaxカウンタの後ろに制限時間のカウンタを表示
				//カウンタ作成
				GameObject gameObj = (GameObject)Instantiate(m_prefabLimitCounter, new Vector3( 0.0f , 0.0f, -0.01f), Quaternion.identity);
				// The counter becomes a child of this icon, and its scale is set after attaching.
				GameObjectUtil.Attatch(gameObj, this.gameObject, true);
				gameObj.transform.localScale= new Vector3(COUNTER_SCALE, COUNTER_SCALE, 1.0f);

				//デートまでの残り時間をデート可能になるまでの制限時間に置き換える
				LimitCounter cnt    = gameObj.GetComponent<LimitCounter>();
				// The count is the gap between the timer and now plus 60; for example, timer 1000
				// and now 940 give 120.
				cnt.SetCount(m_idol.sk_local_timer - TimeUtil.GetNowTime() + 60u);
			}
		}

		SetNum(spRemain);
	}

	private void SetNum(int num)
	{
		if (m_icons == null) return;

		// The count is clamped to the icon range; with 5 icons, 7 fills all 5 and -2 leaves all 5
		// empty.
		num	   = Mathf.Max(0, Mathf.Min(m_icons.Length, num));
		for (int i = 0; i < num; i++ )
		{
			m_icons[i].PlayAnim("Fill");
		}
		for (int i = num; i < m_icons.Length; i++)
		{
			m_icons[i].PlayAnim("Empty");
		}
	}
}
