/*
 * A navigation bar button: a command item with property-change notification, an optional icon
 * tint, an accessibility id and a RefreshState call.
 */
using System.ComponentModel;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Executable;

namespace DorvaLin.Core.Framework.Layout.NavigationBar
{
    public interface INavigationBarButton : ICommandItem, INotifyPropertyChanged
    {

        Color? IconTintColor { get; }

        string AccessibilityId { get; }


        void RefreshState();

    }
}
