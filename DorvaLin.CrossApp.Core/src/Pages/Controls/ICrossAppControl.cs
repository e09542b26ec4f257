using DorvaLin.Core.Framework.Common.Controls;

namespace DorvaLin.CrossApp.Core.Pages.Controls
{
    /// <summary>
    /// A control made by the app control factory for the app's own pages (login, security).
    /// </summary>
    public interface ICrossAppControl : ICrossControl
    {
    }
}
