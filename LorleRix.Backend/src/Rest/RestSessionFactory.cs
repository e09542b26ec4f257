/*
 * Builds REST sessions that all share one product key provider, either from a ready controller or
 * from a fixed path wrapped in a controller bound to one API.
 */
using LorleRix.Backend.Http;

namespace LorleRix.Backend.Rest
{
	public class RestSessionFactory : IRestSessionFactory
	{
		private class BasicRestSessionController : IRestSessionController
		{
			private readonly RestApi _restApi;
			private readonly string _path;

			public BasicRestSessionController(RestApi restApi, string path)
			{
				_restApi = restApi;
				_path = path;
			}

			public bool Supports(RestApi restApi)
			{
				return restApi == _restApi;
			}

			public string GetPath(RestApi restApi)
			{
				// Any other API gets a null path instead of this one.
				if(restApi != _restApi)
					return null;

				return _path;
			}
		}

		private readonly IProductKeyProvider _productKeyProvider;

		public RestSessionFactory(IProductKeyProvider productKeyProvider)
		{
			_productKeyProvider = productKeyProvider;
		}

		public IRestSession Create(RestApi restApi, string restPath, IHttpSession httpSession)
		{
			// Wraps the fixed path so both overloads end in the same construction.
			var restSessionController = new BasicRestSessionController(restApi, restPath);
			return Create(restApi, restSessionController, httpSession);
		}

		public IRestSession Create(RestApi restApi, IRestSessionController restSessionController, IHttpSession httpSession)
		{
			return new RestSession(restApi, restSessionController, httpSession, _productKeyProvider);
		}
	}
}
