namespace MapSystem
{
	/// <summary>
	/// Marks a catalogue record that the map can read (FurnitureInfo).
	/// </summary>
	public interface IFurnitureData
	{
	}
}
