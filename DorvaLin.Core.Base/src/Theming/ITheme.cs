/*
 * Supplies the header color and looks up other colors by in-app id.
 */
using DorvaLin.Core.Base.Resource;

namespace DorvaLin.Core.Base.Theming
{
    public interface ITheme
    {
        Color HeaderColor { get; }

        Color GetInAppColor(string inAppId);
    }
}
