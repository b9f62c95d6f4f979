/*
 * Lists the ways a furniture piece is drawn. None is the default.
 */
namespace MapSystem
{
	public enum FurnitureRenderType
	{
		None,
		// billboard
		Texture,
		Model,
	}
}
