/*
 * Contract for a cache that can drop all its contents through Clear.
 */
namespace DorvaLin.Core.Base.Backend.Caching
{
	public interface ISessionAwareCache
	{
		void Clear();
	}
}
