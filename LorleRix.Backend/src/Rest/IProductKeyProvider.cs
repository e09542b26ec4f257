/*
 * Supplies a product key string, shaped by client-specific preference and client-version flags.
 */
namespace LorleRix.Backend.Rest
{
	public interface IProductKeyProvider
	{
		string Get(bool clientSpecificKeyPreferred, bool includeClientVersion);
	}
}
