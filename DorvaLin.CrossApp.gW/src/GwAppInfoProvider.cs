/*
 * Supplies fixed version strings and a hash string to the app-info base class.
 */
using DorvaLin.Core.Base;
using DorvaLin.Core.DSL.ViewModel.Service;

namespace DorvaLin.CrossApp.gW
{
    internal class GwAppInfoProvider : AppInfoProvider
    {
        public override string Version => "26.9.0";

        public override string ProductInvariantVersion => "26.9.0";

        protected override string GitHash => "4d565115f2";
    }
}
