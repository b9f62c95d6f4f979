/// <summary>
/// フェードの色の種類。
/// </summary>
public class FadeObject
{
	public enum Type
	{
		Black,
		White,
	}
}
