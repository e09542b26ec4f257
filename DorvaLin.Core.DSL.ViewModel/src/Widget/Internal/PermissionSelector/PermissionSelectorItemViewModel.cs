/*
 * One selectable row for a permission object in a permission selector. Selection is toggled
 * through SwitchSelectionCommand only while the row is enabled. Every assignment to IsSelected
 * raises both a property change and SelectedChanged, which the owning selector listens to.
 */
using System;
using System.Windows.Input;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.DSL.ViewModel.Resource;
using DorvaLin.Core.DSL.ViewModel.Service.ImageLoading;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.PermissionSelector
{
    public class PermissionSelectorItemViewModel : PermissionsItemViewModelBase
    {
        #region Private Constants

        /// <summary>
        /// This value is set on the icon in the constructor as its image data delay.
        /// </summary>
        private readonly TimeSpan _imageLoadDelay = TimeSpan.FromMilliseconds(500);

        #endregion

        private readonly bool _areDomainNamesEnabled;
        private bool _isSelected;

        private bool _isEnabled = true;

        public event EventHandler<bool> SelectedChanged;

        #region Init

        public PermissionSelectorItemViewModel(IPermissionObject permissionObject, bool areDomainNamesEnabled,
            IIconNameRepository iconNameRepository, IImageLoaderProvider imageLoaderProvider)
            : base(permissionObject, iconNameRepository, imageLoaderProvider)
        {
            _areDomainNamesEnabled = areDomainNamesEnabled;
            // The delay is set only when the base class provides an icon.
            if (Icon != null)
            {
                Icon.ImageDataDelay = _imageLoadDelay;
            }
        }

        #endregion

        #region Propertys

        /// <summary>
        /// A new command is returned on each read. Its CanExecute follows IsEnabled, so a disabled
        /// row cannot be toggled through it.
        /// </summary>
        public ICommand SwitchSelectionCommand => new SimpleCommand(() =>
        {
            IsSelected = !IsSelected;
        }, () => IsEnabled);

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // There is no equality check, so assigning the current value still raises both
                // notifications.
                _isSelected = value;
                OnPropertyChanged("IsSelected");
                OnSelectedChanged(value);
            }
        }

        protected virtual void OnSelectedChanged(bool e)
        {
            SelectedChanged?.Invoke(this, e);
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// The caption is computed on every read from the object's current display names.
        /// </summary>
        public override string Caption => GetCaption();

        public override ICoreMassData ConflictingAppointments { get; set; }

        #endregion

        private string GetCaption()
        {
            // DisplayName is used unless domain names were enabled at construction; in that case
            // DomainBasedDisplayName is shown.
            if (!_areDomainNamesEnabled)
            {
                return Object.DisplayName;
            }


            return Object.DomainBasedDisplayName;
        }
    }
}
