namespace MapSystem
{
	/// <summary>
	/// The side of an item in hand that IsometricMap uses to end its placement.
	/// </summary>
	public interface IItemToPlaceInternal
	{
		/// <summary>
		/// It can stand where it is.
		/// </summary>
		bool Placeable { get; }

		/// <summary>
		/// It came from the map and its old place is still free.
		/// </summary>
		bool Restorable { get; }

		/// <summary>
		/// Back to the place it came from.
		/// </summary>
		void Restore();

		void Place(Map map);

		/// <summary>
		/// To the storage.
		/// </summary>
		void Store(Map map);

		/// <summary>
		/// Removes what was shown for it while in hand.
		/// </summary>
		void Destroy();
	}
}
