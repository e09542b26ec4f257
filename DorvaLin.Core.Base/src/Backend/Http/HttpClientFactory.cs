/*
 * Returns a new HttpClient on every call, either with default settings or wrapping the given
 * handler.
 */
using System.Net.Http;

namespace DorvaLin.Core.Base.Backend.Http
{
	public class HttpClientFactory : IHttpClientFactory
	{
		public HttpClient Create()
		{
			return new HttpClient();
		}

		public HttpClient Create(HttpClientHandler httpClientHandler)
		{
			return new HttpClient(httpClientHandler);
		}
	}
}
