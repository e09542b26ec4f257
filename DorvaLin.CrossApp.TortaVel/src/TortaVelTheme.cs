/*
 * Defines TortaVel's theme by overriding only the default header color. It returns the TortaVel
 * navigation-bar background from the shared Colors resource.
 */
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Theming;

namespace DorvaLin.CrossApp.TortaVel
{
    /// <summary>
    /// Themedefinitionen von TortaVel (Farben, Schriftarten etc.)
    /// </summary>
    internal class TortaVelTheme : DorvaLin.Core.Base.Theming.ThemeBase
    {
        protected override Color DefaultHeaderColor
        {
            get
            {
                return Colors.PhoneNavigationBarBackgroundTortaVel;
            }
        }
    }
}
