namespace Chunk
{
	/// <summary>
	/// Receives each chunk that Parser reads, in stream order: its id and its bytes.
	/// </summary>
	public interface Handler
	{
		void StartChunk ( uint id, byte[] chunk );
	}
}
