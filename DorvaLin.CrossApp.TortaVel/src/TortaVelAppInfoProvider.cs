/*
 * Overrides the base provider's version, product-invariant version and commit hash with
 * compile-time literals. The platform provider goes straight to the base constructor.
 */
using DorvaLin.Core.Base.Feature.DataProvider.Platforms;
using DorvaLin.Core.DSL.ViewModel.Service;

namespace DorvaLin.CrossApp.TortaVel
{
    internal class TortaVelAppInfoProvider : AppInfoProvider
    {
        public override string Version => "7.13.1";
        public override string ProductInvariantVersion => "24.13.0";

        public TortaVelAppInfoProvider(IPlatformProvider platformProvider)
            : base(platformProvider)
        {
        }

        protected override string GitHash => "b7999eb8";
    }
}
