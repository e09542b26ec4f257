/*
 * Abstraction for creating HttpClient instances, with or without a custom handler.
 */
using System.Net.Http;

namespace DorvaLin.Core.Base.Backend.Http
{
	public interface IHttpClientFactory
	{
		HttpClient Create();
		HttpClient Create(HttpClientHandler httpClientHandler);
	}
}
