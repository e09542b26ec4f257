/*
 * Pairs an icon name with a command that runs the given action when tapped; both are fixed at
 * construction.
 */
using System;
using System.Windows.Input;
using DorvaLin.Core.Framework.Common.Executable;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
    public class PermissionActionItemViewModel
    {
        public ICommand OnTap { get; }
        public string Icon { get; }

        public PermissionActionItemViewModel(Action onTapAction, string iconName)
        {
            OnTap = new SimpleCommand(onTapAction);
            Icon = iconName;
        }
    }
}
