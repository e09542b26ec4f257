using System;
using System.Windows.Input;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.Framework.Common.Controls.Header
{
    /// <summary>
    /// A header action shown as an icon (e.g. the overflow menu) that runs the given action.
    /// </summary>
    public class StandardHeaderIconActionItem : BaseViewModel, ICrossHeaderIconActionItem
    {
        private ICrossImage _icon;

        public StandardHeaderIconActionItem(ICrossImage icon, Action action)
        {
            _icon = icon;
            Action = new SimpleCommand(action);
        }

        public ICrossImage Icon
        {
            get => _icon;
            set
            {
                _icon = value;
                OnPropertyChanged(nameof(Icon));
            }
        }

        public ICommand Action { get; }

        public string AccessibilityId => null;
    }
}
