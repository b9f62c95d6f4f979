namespace Quest
{
	public enum Type
	{
		Normal,
		TimeLimit,
		Event,
		Tutorial,
	};

	/// <summary>
	/// Quest reward kinds. Ordinals differ from Stage.STAGE_QUEST_REWARD, so converting needs an
	/// explicit map, not a cast.
	/// </summary>
	public enum RewardType
	{
		Nothing,            // No compensation
		Item,               // Compensation: item
		Recipe,             // Compensation: recipes
		FurnitureOpen,      // Compensation: furniture group active
		IdolEvent,          // Compensation: Idol event
		FurnitureGet,       // Compensation: Barapin Furniture
		Rich,               // Compensation: Money
		Jewel,              // Compensation: Jewel
		Achievement,        // Compensation: Achievement/Trophy
		BGM,                // Compensation: BGM
		Yell,               // Compensation: Customer voice
		ThemeCookingEventType,// Compensation: theme cooking event type
	};

	public enum TabType
	{
		None,
		Normal,
		Limited,
	};

	/// <summary>
	/// CompletedStart marks the state just after a clear, which is kept apart from Complete.
	/// </summary>
	public enum Status
	{
		Start,  // Started
		Complete,   // Task success
		Failure,   // Duty failed
		CompletedStart,	// Directly after cleared quest
		Unappeared, // Hidden
	};
}
