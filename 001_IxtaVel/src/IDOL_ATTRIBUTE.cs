/// <summary>
/// アイドルのビット番号 (家具の idol_element の 1 &lt;&lt; 値)
/// </summary>
public enum IDOL_ATTRIBUTE
{
	OTOWA = 0,
	KIRISHIMA = 1,
	TSUJI = 2,
	FUWA = 3,
	DATE = 4,
	KANZAKI = 5,
}
