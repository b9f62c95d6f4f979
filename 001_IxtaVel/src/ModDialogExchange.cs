/*
 * Lets the player pick an exchange quantity with an embedded counter and shows the resulting
 * total. Awake creates the counter and takes its size from the base window. Init stores rate, step
 * and limit and fills the labels, and Start hooks up the counter's events. Every change goes
 * through UpdateNumbers, which publishes the picked count as ExchangeNum.
 */
using UnityEngine;

public class ModDialogExchange : ModuleBase 
{
	// 交換した数
	public int ExchangeNum
	{
		get; private set;
	}
	
	//
	// params
	//
	public class Param
	{
		public int unit_rate;	// 交換レート
		public int put_num;		// 納品数
		public int max_num;		// 交換可能な数
		public int unit_num;	// 1あたりの数
	}
	
	//
	// member
	//
	[SerializeField] GameObject m_anchor_counter;
	[SerializeField] UINumber m_total;
	[SerializeField] UINumber m_max;
	[SerializeField] SpriteText m_txt_caution;
	[SerializeField] SpriteText m_txt_total;
	[SerializeField] UIBaseWindow m_base;
	
	ModCounterSet m_counter;
	int m_unit_rate;
	int m_unit_num;
	/// <summary>
	/// Upper limit for the counter; 999 holds only until Init replaces it with Param.max_num.
	/// </summary>
	int m_max_num = 999;
	
	/// <summary>
	///  初期化
	/// </summary>
	public override void Init(object param)
	{
		Param p = param as Param;
		
		m_unit_rate = p.unit_rate;
		m_unit_num = p.unit_num;
		m_max_num = p.max_num;
		
		// 数値の設定
		m_max.SetValue(m_max_num);
		m_txt_total.Text = TextResource.GetText(983041u); 
		// When nothing has been delivered, the caution text is hidden instead of formatted.
		if(p.put_num == 0) {
			m_txt_caution.gameObject.SetActive(false);
		} else {
			string cation = TextResource.GetText(983042u);
			m_txt_caution.Text = string.Format(cation, p.put_num);
		}
		
		// カウンタの値をセット
		m_counter.Num = m_unit_num;
		
		// 数値表示の更新
		UpdateNumbers();
	}

	/// <summary>
	/// アウェイク
	/// </summary>
	private void Awake()
	{
		m_counter = ModuleFactory.Create(Module.TYPE.COUNTER_SET, new ModCounterSet.Param(), m_anchor_counter, null) as ModCounterSet;
		
		Width = m_base.width;
		Height = m_base.height;
	}

	/// <summary>
	/// スタート
	/// </summary>
	private void Start()
	{
		m_counter.SetModuleHandler(CounterHandler);
		
		// 数値表示の更新
		UpdateNumbers();
	}
	
	/// <summary>
	/// カウンタのモジュールハンドラ
	/// </summary>
	private void CounterHandler(UI_EVENT ui_event)
	{
		switch(ui_event)
		{
		// Up and down step by unit_num and wrap around. With step 10 and max 35, 30 goes up to 0
		// and 0 goes down to 35.
		case UI_EVENT.TAP_UP:
			int up_num = m_counter.Num;
			up_num += m_unit_num;
			if(up_num > m_max_num) {
				up_num = 0;	// 0に戻す                                                                     
			}
			m_counter.Num = up_num;
			
			Sound.PlaySe("SE_SYS_UP", 0f);
			UpdateNumbers();
			break;
		case UI_EVENT.TAP_DOWN:
			int down_num = m_counter.Num;
			down_num -= m_unit_num;
			if(down_num < 0) {
				down_num = m_max_num;	// 最大値に戻す
			}
			m_counter.Num = down_num;
			
			Sound.PlaySe("SE_SYS_DOWN", 0f);
			UpdateNumbers();
			break;
		}
		
		// Every counter event, stepped or not, is forwarded to this module's own listeners.
		NotifyUIEvent(ui_event);
	}
	
	/// <summary>
	/// 数値の更新
	/// </summary>
	private void UpdateNumbers()
	{
		ExchangeNum = m_counter.Num;
		
		// Integer division drops partial units, so 25 picked at step 10 and rate 3 totals 6. A
		// zero step shows 0 instead of dividing.
		if(m_unit_num != 0) {
			m_total.SetValue(ExchangeNum / m_unit_num * m_unit_rate);
		} else {
			m_total.SetValue(0);
		}
	}
}
