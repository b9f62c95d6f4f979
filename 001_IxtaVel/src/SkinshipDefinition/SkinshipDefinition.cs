namespace SkinshipDefinition
{
	/// <summary>
	/// Max in each of these enums is the member count, used as a bound or an array size rather than
	/// as a real value.
	/// </summary>
	public enum FriendshipLv
	{
		Lv0 = 0,
		Lv1,
		Lv2,
		Lv3,

		Max				// Max Value.
	};

	public enum TouchPointKind
	{
		Head = 0,	// Head
		Eye,		// Eyes
		Mouth,		// Mouth
		Body,		// Body
		Arm,		// Arms

		Max			// Max Value.
	};

	public enum TouchResult
	{
		Succeed = 0,	// Success
		Normal,			// Normal
		Failed,			// Obstacle

		Max				// Max Value
	};
	
	enum SequenceKind
	{
		Opening = 0,	// Opening process
		Normal,			// Touch loop process
		Reach,			// Reach action
		Heaven,			// Heaven action
		Ending,			// Ending process

		Max				// Max Value
	}
}
