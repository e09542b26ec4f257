/*
 * Theme that differs from its base only in the default header color.
 */
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Theming;

namespace DorvaLin.CrossApp.gW
{
    internal class GWTheme : DorvaLin.Core.Base.Theming.ThemeBase
    {
        protected override Color DefaultHeaderColor => Colors.PhoneNavigationBarBackgroundGW;
    }
}
