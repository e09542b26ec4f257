/*
 * Adapts a command item for display in the navigation bar. Most properties forward to the wrapped
 * item, and its PropertyChanged notifications are re-raised under the same names. Style is reduced
 * to text-only or text-with-icon, Highlighted is always false, and toolbar-specific values are
 * read only when the wrapped item implements the matching interface. OnUnload removes the
 * subscription made in the constructor.
 */
using System.ComponentModel;
using System.Windows.Input;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Widget.Header;

namespace DorvaLin.Core.Framework.Layout
{
    public class NavigationBarWrapperButton : BaseViewModel, IToolbarCommandItem
    {
        private readonly ICommandItem _wrappedCommandItem;

        public string Caption => _wrappedCommandItem.Caption;
        public string Description => _wrappedCommandItem.Description;
        public string Icon => _wrappedCommandItem.Icon;
        public string RightIcon => _wrappedCommandItem.RightIcon;
        public ButtonStyle Style => CalculateStyle();
        public bool Enabled => _wrappedCommandItem.Enabled;
        public bool Visibility => _wrappedCommandItem.Visibility;
        public bool VisibilityIndeterminate => GetVisibilityIndeterminate();

        public ICommand ExecuteCommand => _wrappedCommandItem.ExecuteCommand;
        public string CommandId => GetCommandId();
        public bool Highlighted => false;
        public bool IsInGroup { get; set; }
        /// <summary>
        /// Exactly one of IsIconVisible and IsCaptionVisible is true, because Style returns only
        /// these two values.
        /// </summary>
        public bool IsIconVisible => Style == ButtonStyle.TextAndIcon;
        public bool IsCaptionVisible => Style == ButtonStyle.Text;
        public string AccessibilityId => GetAccessibilityId();
        public Color? IconTintColor { get; } = Colors.NavigationBarButtonIconTintColor;

        public NavigationBarWrapperButton(ICommandItem commandItemToWrap)
        {
            _wrappedCommandItem = commandItemToWrap;
            // Through this handler the wrapped item holds a reference to this wrapper until
            // OnUnload removes it.
            _wrappedCommandItem.PropertyChanged += WrappedCommandItemOnPropertyChanged;
        }

        private void WrappedCommandItemOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            var propertyName = propertyChangedEventArgs.PropertyName;

            // Notifications with a null property name are not forwarded.
            if (propertyName != null)
            {
                OnPropertyChanged(propertyName);
            }
        }

        private ButtonStyle CalculateStyle()
        {
            ButtonStyle wrappedSyle = _wrappedCommandItem.Style;

            // Both horizontal and vertical text-and-icon styles map to TextAndIcon, but only when
            // an icon is set. For example, TextAndIconVertical with an empty Icon gives Text, and
            // so does any other wrapped style.
            if ((wrappedSyle == ButtonStyle.TextAndIcon || wrappedSyle == ButtonStyle.TextAndIconVertical) &&
                !string.IsNullOrEmpty(Icon))
            {
                return ButtonStyle.TextAndIcon;
            }
            return ButtonStyle.Text;
        }

        private bool GetVisibilityIndeterminate()
        {
            var wrappedToolbarCommandItem = _wrappedCommandItem as IToolbarCommandItem;
            
            // Items that are not toolbar items count as not indeterminate.
            return wrappedToolbarCommandItem?.VisibilityIndeterminate ?? false;
        }

        public void RefreshState()
        {
            // Raises change notifications for the forwarded state so bindings read it again from
            // the wrapped item.
            OnPropertyChanged(nameof(Enabled));
            OnPropertyChanged(nameof(Visibility));
            OnPropertyChanged(nameof(Icon));
        }

        public override void OnUnload()
        {
            _wrappedCommandItem.PropertyChanged -= WrappedCommandItemOnPropertyChanged;
            
            base.OnUnload();
        }

        private string GetCommandId()
        {
            if (_wrappedCommandItem is IToolbarCommandItem wrappedCommandItem)
            {
                return wrappedCommandItem.CommandId;
            }
            return null;
        }

        private string GetAccessibilityId()
        {
            // For example, command id "save" gives "NavigationBarButton_save". Without a command
            // id the contribution point id is used, and with neither the result is the prefix
            // alone.
            return "NavigationBarButton_" +
                   (CommandId ?? (_wrappedCommandItem as IToolbarContributionPointItem)?.ContributionPointId);
        }
    }
}
