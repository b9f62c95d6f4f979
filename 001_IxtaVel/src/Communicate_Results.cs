/// <summary>
/// Sections of a COMMUNICATE reply that the notice list reads (its Communicate codes).
/// </summary>
public enum Communicate_Results : uint
{
	INFO_LIST = (uint)IxtaVel.Communicate.INFO_LIST,
	INFO_GET = (uint)IxtaVel.Communicate.INFO_GET,
}
