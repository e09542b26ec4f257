/*
 * A checkable row in a permission selector list. It wraps a permission object, shows an optionally
 * domain-prefixed name and loads its icon after a delay. Selection is toggled through a command
 * allowed only while the row is enabled. Each assignment of IsSelected raises both a property
 * change and SelectedChanged, which the selector view models handle.
 */
using System;
using System.Windows.Input;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Selector
{
    public class PermissionSelectorItemViewModel : PermissionsItemViewModelBase
    {
        #region Private Members

        private readonly bool _prefixDisplayNameWithDomain;
        private readonly TimeSpan _imageLoadDelay = TimeSpan.FromMilliseconds(500/* msecs */);
        private bool _isSelected;
        private bool _isEnabled = true;

        #endregion

        #region Construction & Destruction

        public PermissionSelectorItemViewModel(IPermissionObject permissionObject, bool prefixDisplayNameWithDomain, IImageProviders imageProviders) : base(permissionObject, imageProviders)
        {
            _prefixDisplayNameWithDomain = prefixDisplayNameWithDomain;

            // The 500 ms load delay is applied only when the base class supplied an icon.
            if (Icon != null)
            {
                Icon.Delay = _imageLoadDelay;
            }
        }

        #endregion
		

        #region Public Properties

        public event EventHandler<bool> SelectedChanged;

        /// <summary>
        /// Row selection and forward navigation are off; checking a row goes through IsSelected
        /// instead.
        /// </summary>
        public override bool Selectable => false;
        public override bool NavigatesForward => false;

        /// <summary>
        /// Each read of this property builds a new command. It flips IsSelected and can run only
        /// while IsEnabled is true.
        /// </summary>
        public ICommand SwitchSelectionCommand => new SimpleCommand(() => { IsSelected = !IsSelected; }, () => IsEnabled);

        public bool IsSelected
        {
            get => _isSelected;
            // Every assignment notifies, even when the value does not change, so listeners may get
            // repeated events with the same flag.
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
                OnSelectedChanged(value);
            }
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                OnPropertyChanged(nameof(IsEnabled));
            }
        }

        public override string Caption => GetCaption();

        #endregion
		
		#region Private Methods

		/// <summary>
		/// With the prefix on, domain "Team" and name "Reception" give "Team\Reception". An empty
		/// domain falls back to the plain display name.
		/// </summary>
		private string GetCaption()
		{
			if (_prefixDisplayNameWithDomain && string.IsNullOrEmpty(Object.DomainName) == false)
			{
				return Object.DomainName + "\\" + Object.DisplayName;
			}
			return Object.DisplayName;
		}

		#endregion

		#region Overrides

		protected override void AddAddressImage(CrossImageBuilder imageBuilder, GUID guid)
		{
			// Picks the address image for the guid from the list images set.
			ImageProviders.AddressImages.AddListImageToBuilder(imageBuilder, guid);
		}
		
		protected virtual void OnSelectedChanged(bool e)
		{
		    SelectedChanged?.Invoke(this, e);
		}

	    #endregion
	}
}
