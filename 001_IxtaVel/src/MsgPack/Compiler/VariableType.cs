/*
 * Tells a local variable from an argument; Local is 0, Arg 1.
 */
namespace MsgPack.Compiler
{
	public enum VariableType
	{
		Local,
		Arg
	}
}
