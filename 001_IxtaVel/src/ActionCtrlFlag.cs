/// <summary>
/// Bits of an action's ctrl_flg.
/// </summary>
public enum ActionCtrlFlag : uint
{
	ALWAYS_REFRESH = 0x1,
}
