/*
 * Contract for a door: read open state and animation, open, close.
 */
namespace MapSystem
{
	public interface IDoor
	{
		bool Opened { get; }
		bool IsAnimationPlaying { get; }
		void Open();
		void Close();
	}
}
