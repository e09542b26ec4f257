/*
 * Creates a REST session for one RestApi over an HTTP session, from either a fixed path or a
 * controller.
 */
using LorleRix.Backend.Http;

namespace LorleRix.Backend.Rest
{
	public interface IRestSessionFactory
	{
		IRestSession Create(RestApi restApi, string restPath, IHttpSession httpSession);
		IRestSession Create(RestApi restApi, IRestSessionController restSessionController, IHttpSession httpSession);
	}
}
