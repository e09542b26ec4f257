using System;
using System.Windows.Input;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;

namespace DorvaLin.Core.Framework.Common.Controls.Header
{
    /// <summary>
    /// The header's default action shown as a captioned button (e.g. "Save") that runs the given action.
    /// </summary>
    public class StandardHeaderDefaultActionItem : BaseViewModel, ICrossHeaderDefaultActionItem
    {
        private string _caption;

        public StandardHeaderDefaultActionItem(string caption, Action action)
        {
            _caption = caption;
            Action = new SimpleCommand(action);
        }

        public string Caption
        {
            get => _caption;
            set
            {
                _caption = value;
                OnPropertyChanged(nameof(Caption));
            }
        }

        public ICommand Action { get; }

        public string AccessibilityId => _caption;
    }
}
