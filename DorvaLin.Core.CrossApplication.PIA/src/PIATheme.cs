/*
 * Replaces only the default navigation bar background, using the PIA phone colour.
 */
using DorvaLin.Core.Base.Resource;

namespace DorvaLin.Core.CrossApplication.PIA
{
    internal class PIATheme : ThemeBase
    {
        protected override Color DefaultNavigationBarBackground => Colors.PhoneNavigationBarBackgroundPIA;
    }
}
