using DorvaLin.Core.Base.Feature.DataProvider.Platforms;

namespace DorvaLin.Core.DSL.ViewModel.Service
{
    /// <summary>
    /// Base of the products' version details: each product names its version, its product-invariant
    /// version and the source revision it was built from; the version info shown at login joins them.
    /// </summary>
    public abstract class AppInfoProvider : DorvaLin.Core.Base.Interface.IAppInfoProvider, VelreRa.Util.IAppInfoProvider
    {
        private readonly IPlatformProvider _platformProvider;

        protected AppInfoProvider()
        {
        }

        protected AppInfoProvider(IPlatformProvider platformProvider)
        {
            _platformProvider = platformProvider;
        }

        public abstract string Version { get; }

        public abstract string ProductInvariantVersion { get; }

        protected abstract string GitHash { get; }

        public string VersionInfo
        {
            get
            {
                var info = Version + " (" + GitHash + ")";
                return _platformProvider == null ? info : info + " " + _platformProvider.Platform;
            }
        }
    }
}
