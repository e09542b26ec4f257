/*
 * Holds an icon name and wraps the given action in a SimpleCommand, exposing both as read-only
 * properties for a tappable action item.
 */
using System.Windows.Input;
using DorvaLin.Core.Framework.Common.Executable;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
    public class ActionItemViewModel
    {
        public ICommand OnTap { get; }

        public string Icon { get; }

        public ActionItemViewModel(System.Action onTapAction, string iconName)
        {
            OnTap = new SimpleCommand(onTapAction);
            Icon = iconName;
        }
    }
}
