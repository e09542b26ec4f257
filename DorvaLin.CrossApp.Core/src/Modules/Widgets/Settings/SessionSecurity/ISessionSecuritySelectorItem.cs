/*
 * Selector item that also carries the SessionSecurityType it stands for.
 */
using DorvaLin.Core.DSL.ViewModel.Widget.Internal;
using DorvaLin.CrossApp.Core.Session.Security;

namespace DorvaLin.CrossApp.Core.Modules.Widgets.Settings.SessionSecurity
{
    public interface ISessionSecuritySelectorItem : ISelectorItem
    {
        SessionSecurityType SessionSecurityType { get; }
    }
}
