/*
 * Supplies fixed strings for the app version, product-invariant version and build hash overrides
 * of AppInfoProvider.
 */
using DorvaLin.Core.DSL.ViewModel.Service;

namespace DorvaLin.Core.CrossApplication.PIA
{
    internal class PIAAppInfoProvider : AppInfoProvider
    {
        public override string Version => "8.7.3";
        public override string ProductInvariantVersion => "21.7.0";
        protected override string GitHash => "63d20763";
    }
}
