/*
 * Contract for a load that reports whether it has finished.
 */
namespace MapSystem
{
	public interface ILoadResult
	{
		bool IsCompleted { get; }
	}
}
