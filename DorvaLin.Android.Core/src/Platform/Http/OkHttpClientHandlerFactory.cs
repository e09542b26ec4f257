/*
 * Supplies the platform HTTP handler, returning a new OkHttpClientHandler on every call.
 */
using DorvaLin.CrossApp.Core.Backend.Http.Client;

namespace DorvaLin.Android.Core.Platform.Http
{
	public class OkHttpClientHandlerFactory : INativeHttpClientHandlerFactory
	{
		public NativeHttpClientHandler Create()
		{
			return new OkHttpClientHandler();
		}
	}
}
