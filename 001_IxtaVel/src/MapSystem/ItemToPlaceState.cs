namespace MapSystem
{
	public enum ItemToPlaceState
	{
		// 指で動かしている
		Dragging,
		// 置いたが、まだ手に持っている(回転・収納できる)
		Dropped,
		// 置き終わった(床・壁)
		Finished,
	}
}
