/*
 * Exposes a settable If-None-Match ETag string for a REST call.
 */
namespace LorleRix.Backend.Rest
{
	public interface IETagRestCall
	{
		string IfNoneMatchEtag { get; set; }
	}
}
