/*
 * Registers caches, clears them, and gets or sets caches per scope type.
 */
namespace VelreRa.Caching
{
	public interface ICacheManager
	{
		void Register(ICache cache);
		void Clear();

		/// <summary>
		/// Follows the Try pattern: the bool reports whether a cache for this scope and cache type
		/// was found.
		/// </summary>
		bool TryGetScoped<TScope, TCache>(out TCache scopedCache);
		void SetScoped<TScope, TCache>(TCache scopedCache);
	}
}
