namespace Menu
{
	/// <summary>
	/// Text ids shown by the menu views (cast to uint for TextResource.GetText).
	/// </summary>
	public enum TEXT_NUMBER : uint
	{
		COMPOSITION_NO_ITEM_IN_LIST,
	};
}
