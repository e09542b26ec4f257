/*
 * Executes REST calls by turning each into an HTTP request, stamping it with a product key header,
 * sending it through the wrapped HTTP executor and letting the call build its typed response. The
 * request is created first because the header is written into its header collection before
 * sending.
 */
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Http;
using VelreRa.Rest;
using VelreRa.Util;
using LorleRix.Backend.Rest.Common.Attributes;

namespace LorleRix.Backend.Interface.Http
{
    public class XrmRestCallExecutor : IRestCallExecutor
    {
        public const string HeaderProductKey = "X-ZALDETOR-PRODUCT-KEY";

        private readonly IHttpExecutor _httpExecutor;
        private readonly IProductKeyProvider _productKeyProvider;
        private readonly IAppInfoProvider _appInfoProvider;

        /// <summary>
        /// The login data comes from the wrapped HTTP executor.
        /// </summary>
        public ILoginData LoginData => _httpExecutor.LoginData;

        public XrmRestCallExecutor(IHttpExecutor httpExecutor, IProductKeyProvider productKeyProvider, IAppInfoProvider appInfoProvider)
        {
            _httpExecutor = httpExecutor;
            _productKeyProvider = productKeyProvider;
            _appInfoProvider = appInfoProvider;
        }

        public async Task<TRestResponse> ExecuteAsync<TRestResponse>(RestCallBase<TRestResponse> restCall, CancellationToken? cancellationToken = default(CancellationToken?))
        {
            var httpRequest = restCall.CreateHttpRequest();

            SetProductKeyHeader(restCall, httpRequest);

            var httpExecutor = _httpExecutor;

            var httpResponse = await httpExecutor.ExecuteAsync(httpRequest, cancellationToken);

            return await restCall.CreateResponseAsync(httpResponse);
        }

        private void SetProductKeyHeader<TResponseType>(RestCallBase<TResponseType> restCall, HttpRequest httpRequest)
        {
            // A non-empty product key already on the request is kept, and nothing below runs.
            if(httpRequest.Headers.TryGetValue(HeaderProductKey, out var productKey)
                && !string.IsNullOrEmpty(productKey))
            {
                return;
            }

            // Calls marked with UsesDeviceSpecificProductKeyAttribute prefer the device-specific
            // key and fall back to the general key when it is null or empty.
            if (restCall.GetAttribute<UsesDeviceSpecificProductKeyAttribute>() != null)
            {
                productKey = _productKeyProvider.DeviceSpecificProductKey;

                if (string.IsNullOrEmpty(productKey))
                {
                    productKey = _productKeyProvider.GeneralProductKey;
                }
            }
            else
            {
                productKey = _productKeyProvider.GeneralProductKey;
            }

            var appVersion = _appInfoProvider.Version;

            // With AttachesClientVersionToProductKeyAttribute and a non-empty version, the version
            // is appended after a semicolon, e.g. key "K" and version "2.1" give "K;2.1".
            if (restCall.GetAttribute<AttachesClientVersionToProductKeyAttribute>() != null
                && !string.IsNullOrEmpty(appVersion))
            {
                productKey += ";" + appVersion;
            }

            httpRequest.Headers[HeaderProductKey] = productKey;
        }
    }
}
