/*
 * Builds an XrmRestCallExecutor for given login data. The HTTP executor factory supplies an HTTP
 * executor for those credentials, and the product key and app info providers are shared by every
 * executor it creates. Each Create call constructs a new XrmRestCallExecutor.
 */
using VelreRa.Http;
using VelreRa.Rest;
using VelreRa.Util;

namespace LorleRix.Backend.Interface.Http
{
    public class XrmRestCallExecutorFactory : IRestCallExecutorFactory
    {
        private readonly IHttpExecutorFactory _httpExecutorFactory;
        private readonly IProductKeyProvider _productKeyProvider;
        private readonly IAppInfoProvider _appInfoProvider;

        public XrmRestCallExecutorFactory(IHttpExecutorFactory httpExecutorFactory, IProductKeyProvider productKeyProvider, IAppInfoProvider appInfoProvider)
        {
            _httpExecutorFactory = httpExecutorFactory;
            _productKeyProvider = productKeyProvider;
            _appInfoProvider = appInfoProvider;
        }

        public IRestCallExecutor Create(ILoginData loginData)
        {
            return new XrmRestCallExecutor(_httpExecutorFactory.Create(loginData), _productKeyProvider, _appInfoProvider);
        }
    }
}
