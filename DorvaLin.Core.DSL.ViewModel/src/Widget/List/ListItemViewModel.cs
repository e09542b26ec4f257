/*
 * Base for list row view models that wrap an object of type T. Subclasses supply the caption,
 * description and selection and navigation flags, while the icon and overlay icon are held here
 * and raise change notifications.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Widget.List;

namespace DorvaLin.Core.DSL.ViewModel.Widget.List
{
    public abstract class ListItemViewModel<T> : BaseViewModel, IListItemViewModel
    {
        private ICrossImage _icon;
        private string _overlayIcon = string.Empty;

        public abstract string Caption { get; }

        public abstract string Description { get; }

        public abstract bool Selectable { get; }

        public abstract bool NavigatesForward { get; }

        public T Object { get; protected set; }

        public ICrossImage Icon
        {
            get => _icon;

            set
            {
                // Unlike OverlayIcon there is no equality check, so every assignment raises the
                // notification.
                _icon = value;
                OnPropertyChanged(nameof(Icon));
            }
        }

        public string OverlayIcon
        {
            get => _overlayIcon;

            set
            {
                // Notifies only on a real change; when the current value is null the check fails,
                // so the assignment and notification always run.
                if (_overlayIcon?.Equals(value) == true)
                {
                    return;
                }

                _overlayIcon = value;
                OnPropertyChanged(nameof(OverlayIcon));
            }
        }

        protected ListItemViewModel(T listItemObject)
        {
            Object = listItemObject;
        }
    }
}
