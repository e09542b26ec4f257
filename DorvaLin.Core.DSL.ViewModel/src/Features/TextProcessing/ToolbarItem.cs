/*
 * Toolbar item view models. The base class gives every item bindable visibility and an
 * accessibility id taken from its runtime type. Action items wrap a callback in a command that
 * passes the item's id. Toggle items add a bindable Active flag, and separators add nothing. The
 * setters raise change notification on every assignment, even when the value is unchanged.
 */
using System;
using System.Windows.Input;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Controls.Base;
using DorvaLin.Core.Framework.Common.Controls.Toolbar;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.DSL.ViewModel.Features.TextProcessing
{
    abstract class ToolbarItem : BaseViewModel, ICrossToolbarItem
    {
        bool _visible;

        protected ToolbarItem()
        {
            // Items start visible; assigning through the property also raises a change
            // notification during construction.
            Visible = true;
        }

        public bool Visible
        {
            get => _visible;
            set
            {
                _visible = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Defaults to the runtime type name, e.g. "ToolbarSeparatorItem".
        /// </summary>
        public virtual string AccessibilityId => GetType().Name;
    }

    class ToolbarActionItem : ToolbarItem, ICrossToolbarActionItem
    {
        public string Id { get; }

        public ICommand Action { get; }

        public ICrossImage Icon { get; set; }

        /// <summary>
        /// For example, a ToolbarToggleItem with id "bold" yields "ToolbarToggleItem_bold".
        /// </summary>
        public override string AccessibilityId => $"{base.AccessibilityId}_{Id}";

        public ToolbarActionItem(string id, ICrossImage icon, Action<string> action)
        {
            Id = id;
            Icon = icon;

            // The callback receives the item's own id, so one handler can serve several items;
            // with a null callback the command does nothing.
            Action = new SimpleCommand(() => action?.Invoke(Id));
        }
    }

    class ToolbarToggleItem : ToolbarActionItem, ICrossToolbarToggleItem
    {
        bool _active;

        public ToolbarToggleItem(string id, ICrossImage icon, Action<string> action) : base(id, icon, action)
        {
        }

        /// <summary>
        /// Running the command does not change this flag; whoever owns the callback must set it.
        /// </summary>
        public bool Active
        {
            get => _active;
            set
            {
                _active = value;
                OnPropertyChanged();
            }
        }
    }

    class ToolbarSeparatorItem : ToolbarItem, ICrossToolbarSeparatorItem
    {
    }
}
