/*
 * Presents an existing toolbar command item as a navigation bar button. Caption, description,
 * enabled state, visibility and the command are read straight from the wrapped item, and its
 * property changes are forwarded under the same names. The icon is fixed once in the constructor:
 * known command icons are swapped for navigation bar icons, while other icons keep their image and
 * get the navigation bar tint. The display style is derived from the wrapped item's style and that
 * icon.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Imaging.Source;
using DorvaLin.Core.Framework.Widget.Header;

namespace DorvaLin.Core.Framework.Layout.NavigationBar
{
    public class NavigationBarWrapperButton : BaseViewModel, INavigationBarButton
    {
        /// <summary>
        /// Keys are resource names of command icons; values are the navigation bar icons that
        /// replace them.
        /// </summary>
        private static readonly Dictionary<string, string> NavigationBarIconMappings = new Dictionary<string, string>
        {
            { "command_new", "navbar_new" },
            { "command_edit", "navbar_edit" },
            { "menu_icon_overflow", "navbar_overflow" }
        };

        private readonly ICommandItem _wrappedCommandItem;

        #region INavigationBarButton

        public string Caption => _wrappedCommandItem.Caption;

        public string Description => _wrappedCommandItem.Description;

        public ICrossImage Icon { get; private set; }

        public Color? IconTintColor { get; private set; }

        public string RightIcon => _wrappedCommandItem.RightIcon;

        public ButtonStyle Style => CalculateStyle();

        public bool Enabled => _wrappedCommandItem.Enabled;

        public bool Visibility => _wrappedCommandItem.Visibility;

        public ICommand ExecuteCommand => _wrappedCommandItem.ExecuteCommand;

        /// <summary>
        /// Uses the command id for toolbar command items, otherwise the contribution point id. If
        /// the item is neither, the suffix is empty.
        /// </summary>
        public string AccessibilityId => $"NavigationBarButton_{(_wrappedCommandItem as IToolbarCommandItem)?.CommandId ?? (_wrappedCommandItem as IToolbarContributionPointItem)?.ContributionPointId}";

        #endregion

        public NavigationBarWrapperButton(ICommandItem commandItemToWrap)
        {
            _wrappedCommandItem = commandItemToWrap;

            // Forward ICommandItem property changes
            _wrappedCommandItem.PropertyChanged += WrappedCommandItemOnPropertyChanged;

            SetIcon(commandItemToWrap.Icon);
        }

        /// <summary>
        /// Forwards <see cref="ICommandItem"/> property changes.
        /// </summary>
        private void WrappedCommandItemOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Change notifications with a null property name are not forwarded.
            if (propertyChangedEventArgs.PropertyName != null)
            {
                OnPropertyChanged(propertyChangedEventArgs.PropertyName);
            }
        }

        /// <summary>
        /// Calculates navigation bar button style.
        /// </summary>
        private ButtonStyle CalculateStyle()
        {
            // Does this button have an icon
            var hasIcon = _wrappedCommandItem.Style == ButtonStyle.ICON || _wrappedCommandItem.Style == ButtonStyle.ICON_AND_CAPTION;
            // Example: a wrapped ICON_AND_CAPTION item with a valid icon becomes ICON only. A
            // CAPTION item, or a missing or invalid icon, gives CAPTION.
            if (hasIcon && Icon != null && Icon.Valid)
            {
                return ButtonStyle.ICON;
            }

            return ButtonStyle.CAPTION;
        }

        /// <summary>
        /// Sets Icon property according to nav bar icon convention.
        /// </summary>
        private void SetIcon(ICrossImage icon)
        {
            // A null icon leaves Icon and IconTintColor unset, so the style falls back to CAPTION.
            if (icon == null)
            {
                return;
            }

            // Does the widget's icon have a resource source with a registered icon replacement
            var resourceSourceResourceName = icon.Items.Select(item => item.Source).OfType<ICrossImageResourceSource>().Select(resourceSource => resourceSource.ResourceName).FirstOrDefault();
            // Only the first resource source among the image's items is looked up in the mapping.
            // An empty or unmapped name keeps the original image.
            if (!string.IsNullOrEmpty(resourceSourceResourceName) && NavigationBarIconMappings.TryGetValue(resourceSourceResourceName, out var mappedIcon))
            {
                // Mapped icons are used without a tint color.
                Icon = CrossImage.FromResource(mappedIcon);
                return;
            }

            Icon = icon;
            IconTintColor = Colors.NavigationBarButtonIconTintColor;
        }

        public void RefreshState()
        {
            OnPropertyChanged(nameof(Enabled));
            OnPropertyChanged(nameof(Visibility));
            // Icon is raised here although its value is not recomputed, so bindings re-read the
            // image set at construction.
            OnPropertyChanged(nameof(Icon));
        }

        public override void OnUnload()
        {
            _wrappedCommandItem.PropertyChanged -= WrappedCommandItemOnPropertyChanged;

            base.OnUnload();
        }
    }
}
