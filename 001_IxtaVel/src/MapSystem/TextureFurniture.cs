namespace MapSystem
{
	/// <summary>
	/// Billboard piece: one cell, drawn by the floor mesh from its texture while visible.
	/// </summary>
	class TextureFurniture: Furniture
	{
		bool visibility = true;

		public TextureFurniture(FurnitureData data): base(data)
		{
			cells = new FurnitureCell[]{ FurnitureCell.Create(this) };
		}

		public override bool Visibility
		{
			get{ return visibility; }
			set{ visibility = value; }
		}
	}
}
