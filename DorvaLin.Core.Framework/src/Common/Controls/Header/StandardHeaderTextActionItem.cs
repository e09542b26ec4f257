/*
 * Holds a header action's caption and a command built once around the supplied action; setting
 * Caption raises a property change so bound views refresh.
 */
using System;
using System.Windows.Input;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;

namespace DorvaLin.Core.Framework.Common.Controls.Header
{
    /// <summary>
    /// A header action shown as its caption (e.g. "Close", "Cancel") that runs the given action.
    /// </summary>
    public class StandardHeaderTextActionItem : BaseViewModel, ICrossHeaderTextActionItem
    {
        private string _caption;

        public StandardHeaderTextActionItem(string caption, Action action)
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

        /// <summary>
        /// Reads the field on each access, so it follows Caption, but no change notification is
        /// raised for this property.
        /// </summary>
        public string AccessibilityId => _caption;
    }
}
