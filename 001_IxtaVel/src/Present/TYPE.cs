/*
 * Lists present content kinds; NUM, 9, counts the members before it.
 */
namespace Present
{
	enum TYPE
	{
		NONE,
		RECIPE,
		FURNITURE,
		ACHIEVEMENT,
		RICH,
		JEWEL,
		ITEM,
		BGM,
		EVENT,

		NUM
	};
}
