/// <summary>
/// アイドルの食事回数の種類. ReqNotifyRestaurantEvent.SetIdolEatCount の type (1～4) に渡す値
/// </summary>
public enum IDOL_TYPE
{
	IT_NORMAL = 1,
	IT_EX_NORMAL = 2,
	IT_EX_HIGH = 3,
	IT_STAFF = 4,
}
