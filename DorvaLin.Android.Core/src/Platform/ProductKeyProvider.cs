using DorvaLin.Core.Base.Interface;

namespace DorvaLin.Android.Core.Platform
{
    /// <summary>
    /// The product key sent with the server calls, with the app's version attached where the call asks for it.
    /// A product key comes with a licence and none is shipped with the app, so the key is empty and the server's
    /// licence check decides.
    /// </summary>
    public class ProductKeyProvider : LorleRix.Backend.Rest.IProductKeyProvider
    {
        private readonly IAppInfoProvider _appInfoProvider;

        public ProductKeyProvider(IAppInfoProvider appInfoProvider)
        {
            _appInfoProvider = appInfoProvider;
        }

        public string Get(bool clientSpecificKeyPreferred, bool includeClientVersion)
        {
            var productKey = string.Empty;
            if (includeClientVersion && !string.IsNullOrEmpty(_appInfoProvider.Version))
            {
                productKey += ";" + _appInfoProvider.Version;
            }
            return productKey;
        }
    }
}
