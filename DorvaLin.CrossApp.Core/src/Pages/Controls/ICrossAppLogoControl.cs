using DorvaLin.Core.Framework.Common.Controls;

namespace DorvaLin.CrossApp.Core.Pages.Controls
{
    /// <summary>
    /// The app's logo as a control.
    /// </summary>
    public interface ICrossAppLogoControl : ICrossAppControl, ICrossControl
    {
    }
}
