/*
 * A toolbar button view model built directly from a caption, an icon and a command, with no
 * definition passed in. Its style decides whether the icon, the caption or both are shown. A
 * parent menu link, the overflow flag or a missing icon places the button in the overflow. Style,
 * description, enabled state and command id keep fixed defaults unless a constructor sets the
 * style.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Header;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.Framework.Widget.Header
{
    public class CustomToolbarButtonViewModel : WidgetViewModel<IToolbarCommandItemDefinition>, IToolbarCommandItem
    {
        public ButtonStyle Style { get; } = ButtonStyle.CAPTION;
        public string Description { get; } = string.Empty;

        private string _caption;
        public string Caption
        {
            get => _caption;
            // Only this setter raises a notification; the constructors write the field directly,
            // so the initial caption raises no change.
            set
            {
                _caption = value;
                OnPropertyChanged(nameof(Caption));
            }
        }
        public ICrossImage Icon { get; }
        public string RightIcon => string.Empty;

        public bool Enabled { get; } = true;

        public ICommand ExecuteCommand { get; protected set; }

        public bool Highlighted { get; set; }
        public Color? IconTintColor => Highlighted ? Colors.FormHeaderHighlightedItemIconTintColor : (Color?)null;
        public bool VisibilityIndeterminate => false;

        public bool InOverflow { get; set; }
        /// <summary>
        /// For example, a button made by the caption-only constructor has no icon, so it is always
        /// in the overflow, even when InOverflow is false and no parent menu is set.
        /// </summary>
        public bool AlwaysInOverflow => InOverflow || _parentMenu != null || Icon == null;

        public string CommandId { get; } = string.Empty;

        public bool IsIconVisible
        {
            get
            {
                return Style == ButtonStyle.ICON || Style == ButtonStyle.ICON_AND_CAPTION;
            }
        }

        public bool IsCaptionVisible
        {
            get
            {
                return Style == ButtonStyle.CAPTION || Style == ButtonStyle.ICON_AND_CAPTION;
            }
        }

        private IToolbarMenu _parentMenu;

        /// <summary>
        /// Keeps the default CAPTION style and leaves the icon null.
        /// </summary>
        public CustomToolbarButtonViewModel(string caption, ICommand command)
        {
            _caption = caption;
            ExecuteCommand = command;
        }

        public CustomToolbarButtonViewModel(ButtonStyle style, ICrossImage icon, ICommand command)
        {
            Style = style;
            Icon = icon;
            ExecuteCommand = command;
        }

        public CustomToolbarButtonViewModel(ButtonStyle style, string caption, ICrossImage icon, ICommand command)
        {
            Style = style;
            _caption = caption;
            Icon = icon;
            ExecuteCommand = command;
        }

        public void SetParentMenu(IToolbarMenu parentMenu)
        {
            _parentMenu = parentMenu;
        }

        public void RefreshState()
        {
            // Only raises change notifications; no value is recomputed here.
            OnPropertyChanged("Enabled");
            OnPropertyChanged("Visibility");
        }

        public override void OnUnload()
        {
            // Drops the parent menu before the base unload, so afterwards AlwaysInOverflow depends
            // only on InOverflow and the icon.
            _parentMenu = null;
            base.OnUnload();
        }
    }
}
