/*
 * Contract for any cache that can be emptied on demand.
 */
namespace VelreRa.Caching
{
	public interface ICache
	{
		void Clear();
	}
}
