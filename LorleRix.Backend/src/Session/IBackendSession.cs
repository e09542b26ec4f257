/*
 * Exposes the HTTP session, REST sessions looked up per RestApi, and session metadata. It is
 * configured from HTTP and REST controllers through Setup, with Reset as its counterpart.
 */
using LorleRix.Backend.Http;
using LorleRix.Backend.Rest;
using LorleRix.Backend.Session.Metadata;

namespace LorleRix.Backend.Session
{
	public interface IBackendSession
	{
		void Setup(IHttpSessionController httpSessionController, IRestSessionController restSessionController);
		void Reset();

		IHttpSession HttpSession { get; }
		bool TryGetRestSession(RestApi restApi, out IRestSession restSession);

		IBackendSessionMetadata Metadata { get; }
	}
}
