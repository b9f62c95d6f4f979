/*
 * Sets a currency icon and an amount from Param and sizes the module to fit the two side by side.
 */
using UnityEngine;

/// <summary>
/// モウロク装飾物：通貨アイコンと金額
/// </summary>
public class ModCoin : ModuleBase {
	public class Param
	{
		public CoinIcon.KIND coin_kind;
		public int val;
	}

	private const float ICON_SPACE = 8f;	// アイコンと数字の間

	public override void Init(object param)
	{
		// Init requires a Param; with any other argument param0 is null.
		Param param0 = param as Param;

		CoinIcon icon = transform.FindChild("CoinIcon").GetComponent<CoinIcon>();
		icon.SetKind(param0.coin_kind);

		UINumber num = transform.FindChild("Num").GetComponent<UINumber>();
		num.SetValue(param0.val);

		// アイコンの右に数字を並べた大きさ
		Width = icon.width + ICON_SPACE + num.Width;
		// Height is the taller of the two parts; with a 32-wide icon and a 40-wide number, the
		// width above is 32 + 8 + 40 = 80.
		Height = Mathf.Max(icon.height, num.Height);
	}
}
