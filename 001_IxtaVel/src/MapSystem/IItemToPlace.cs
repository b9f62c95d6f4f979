using UnityEngine;

namespace MapSystem
{
	/// <summary>
	/// An item in the player's hand during layout editing: a piece, a floor or a wall.
	/// </summary>
	public interface IItemToPlace
	{
		ItemToPlaceState State { get; }

		/// <summary>
		/// The piece in hand; null for floors and walls.
		/// </summary>
		Furniture Furniture { get; }

		/// <summary>
		/// Quarter turns; pieces that can not turn keep theirs.
		/// </summary>
		int Rotation { get; set; }

		/// <summary>
		/// Follows the finger while Dragging.
		/// </summary>
		void Drag(Vector2 screenPoint);

		void Drop();

		void DropWithPosition(IntVector2 position);

		/// <summary>
		/// Takes the item up again when the point touches it.
		/// </summary>
		bool Grab(Vector2 screenPoint);

		bool Touched(Vector2 screenPoint);
	}
}
