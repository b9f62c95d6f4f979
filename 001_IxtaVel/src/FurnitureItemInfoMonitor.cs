using UnityEngine;

/// <summary>
/// アイテム表示の切り替え
/// 家具テレビの効果と、ラッキーフレンド所持時の効果で切り替わるため、クラスを分けた
///  条件
/// * 家具テレビ効果 ≫  ラッキーフレンド効果
/// * ラッキーフレンド効果中に、家具テレビを起動 ≫ ラッキーフレンド効果を一時停止
/// </summary>
public class FurnitureItemInfoMonitor : MonoBehaviour
{
	/// <summary>
	/// アイテム表示
	/// </summary>
	[SerializeField]
	protected GameObject m_objBaseInfo;

	/// <summary>
	/// ラッキーフレンド表示
	/// </summary>
	[SerializeField]
	protected GameObject m_objSupportInfo;

	/// <summary>
	/// 表示フラグ
	/// </summary>
	protected bool m_isShowSupportInfo;

	/// <summary>
	/// 表示フラグ判定用デリゲート
	/// </summary>
	protected System.Func<bool> m_delIsShowSupportInfo;

	/// <summary>
	/// The delegate is cleared here, so it must be set after Awake or it is lost.
	/// </summary>
	public void Awake()
	{
		m_isShowSupportInfo = false;
		m_delIsShowSupportInfo = null;
	}

	public void Update()
	{
		// Without a delegate the flag stays at its last value, false after Awake.
		if (m_delIsShowSupportInfo != null) { m_isShowSupportInfo = m_delIsShowSupportInfo(); }

		// 表示切り替え
		if (m_isShowSupportInfo)
		{
			// 対戦相手 ＰＡ表示（ラッキーフレンド）
			m_objBaseInfo.SetActive(false);
			m_objSupportInfo.SetActive(true);

		} else {

			// 対戦相手 情報表示（アイテム）
			m_objBaseInfo.SetActive(true);
			m_objSupportInfo.SetActive(false);
		}
	}

	/// <summary>
	/// 表示切り替え用デリゲートの設定
	/// </summary>
	/// <param name="del"></param>
	public void SetVisibleDelegate(System.Func<bool> del)
	{
		m_delIsShowSupportInfo = del;
	}
}
