/*
 * Runs REST calls for one REST API over an HTTP session, asking a controller for the base path.
 * ExecuteAsync has the call build its request under that path, adds a product key header, sends
 * the request and lets the call turn the reply into its response. Any exception on the way is
 * rethrown as the result of BackendExceptionWrapper.Wrap.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend.Http;

namespace LorleRix.Backend.Rest
{
	public class RestSession : IRestSession
	{
		private readonly RestApi _restApi;
		private readonly IRestSessionController _restSessionController;
		private readonly IHttpSession _httpSession;
		private readonly IProductKeyProvider _productKeyProvider;

		/// <summary>
		/// Asked from the controller on every read, not cached.
		/// </summary>
		public string Path => _restSessionController.GetPath(_restApi);

		public RestSession(RestApi restApi, IRestSessionController restSessionController, IHttpSession httpSession, IProductKeyProvider productKeyProvider)
		{
			_restApi = restApi;
			_restSessionController = restSessionController;
			_httpSession = httpSession;
			_productKeyProvider = productKeyProvider;
		}

		public Uri ComposeUri(string relativePathQueryAndFragment)
		{
			// Leading slashes are trimmed so the relative part joins the base path directly, e.g.
			// "rest/" with "/type/x" gives "rest/type/x"; null counts as empty.
			return _httpSession.ComposeUri(Path + (relativePathQueryAndFragment ?? string.Empty).TrimStart('/'));
		}

		public async Task<TRestResponse> ExecuteAsync<TRestResponse>(RestCallBase<TRestResponse> restCall, CancellationToken? cancellationToken = null)
		{
			try
			{
				var httpRequest = restCall.CreateHttpRequest(Path);
				SetProductKeyHeader(restCall, httpRequest);
				var httpResponse = await _httpSession.ExecuteAsync(httpRequest, cancellationToken ?? CancellationToken.None);
				return await restCall.CreateResponseAsync(httpResponse);
			}
			catch (Exception ex)
			{
				throw BackendExceptionWrapper.Wrap(ex);
			}
		}

		private void SetProductKeyHeader<TResponseType>(RestCallBase<TResponseType> restCall, HttpRequest httpRequest)
		{
			string productKey;
			// A non-empty key already on the request is kept; an empty one is removed and replaced
			// by a single key from the provider.
			if (httpRequest.Headers.TryGetFirstValue("X-ZALDETOR-PRODUCT-KEY", out productKey))
			{
				if (!string.IsNullOrEmpty(productKey))
				{
					// don't touch given.
					return;
				}
				httpRequest.Headers.RemoveAll("X-ZALDETOR-PRODUCT-KEY");
			}
			
			var restCallTypeInfo = restCall.GetType().GetTypeInfo();
			// These two attributes on the call's type decide whether the provider prefers a
			// client-specific key and whether it appends the client version.
			var clientSpecificKeyAttribute = restCallTypeInfo.GetCustomAttribute<Attributes.UsesClientSpecificProductKeyAttribute>();
			var clientVersionAttribute = restCallTypeInfo.GetCustomAttribute<Attributes.AttachesClientVersionToProductKeyAttribute>();

			var preferClientSpecificKey = clientSpecificKeyAttribute != null;
			var attachClientVersion = clientVersionAttribute != null;

			productKey = _productKeyProvider.Get(preferClientSpecificKey, attachClientVersion);

			httpRequest.Headers.Add("X-ZALDETOR-PRODUCT-KEY", productKey);
		}
	}
}
