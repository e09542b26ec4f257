/*
 * Base view model for a setting whose value is chosen from a list in a popup. Subclasses set
 * Choices and PopupCaption in their constructor and supply GetSelectedItem and
 * SaveNewValueToSettings. OnClickCommand shows the lazily built SelectorViewModel in a popup that
 * has no buttons. Choosing an item runs ItemSelected, which updates the selector's selection,
 * saves the value, re-raises DisplayValue and closes the popup.
 */
using System.Collections.Generic;
using System.Windows.Input;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Core.Framework.Common.Executable;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Settings
{
	[UseAssociatedViewForAllSubclassesOf(typeof(SelectorSettingViewModel<>))]
	public abstract partial class SelectorSettingViewModel<TItemType> : WidgetViewModel where TItemType : ISelectorItem
	{
		private readonly IPopupViewModelFactory _popupViewModelFactory;
		private readonly IWindowManager _windowManager;

		protected readonly ISettings _settings;

		/// <summary>
		/// The subclass must assign this before SelectorViewModel is first read, because the
		/// selector is built from this reference at that moment.
		/// </summary>
		protected IEnumerable<ISelectorItem> Choices;

		protected string PopupCaption;

		private PopupViewModel _selectorPopUp;
		private SelectorViewModel _selectorViewModel;

		protected abstract TItemType GetSelectedItem();

		protected abstract void SaveNewValueToSettings(TItemType newlySelectedItem);

		private ICommand ItemSelectedCommand
		{
			get
			{
				return new SimpleCommand<TItemType>(
					ItemSelected
				);
			}
		}

		public ICommand OnClickCommand
		{
			get
			{
				return new SimpleCommand(
					ShowSelectorPopUp
				);
			}
		}

		/// <summary>
		/// This is recomputed from the settings on every read, which is why ItemSelected raises its
		/// change only after saving.
		/// </summary>
		public string DisplayValue { get { return GetSelectedItem().Name; } }


		internal SelectorViewModel SelectorViewModel
		{
			get
			{
				// The selector is built on first access and then reused. Its choices and initial
				// selection are captured once, and later selections are pushed into it by
				// ItemSelected.
				if (_selectorViewModel == null)
				{
					CreateSelectorViewModel();	
				}
				return _selectorViewModel;
			}
			private set { _selectorViewModel = value; }
		}

		private void CreateSelectorViewModel()
		{
			SelectorViewModel = new SelectorViewModel(ItemSelectedCommand, Choices, GetSelectedItem());
		}

		protected SelectorSettingViewModel(IPopupViewModelFactory popupViewModelFactory, IWindowManager windowManager, ISettings settings)
		{
			_windowManager = windowManager;
			_settings = settings;
			_popupViewModelFactory = popupViewModelFactory;
		}
		
		/// <summary>
		/// Shows the choices in a selector popup under PopupCaption; choosing one calls ItemSelected,
		/// which closes it.
		/// </summary>
		private void ShowSelectorPopUp()
		{
			_selectorPopUp = _popupViewModelFactory.CreateFromWidget(SelectorViewModel, null, PopupCaption, System.Array.Empty<DialogPopupButton>());
			_windowManager.ShowPopup(_selectorPopUp);
		}

		internal void ItemSelected(TItemType newlySelectedItem)
		{
			SelectorViewModel.SelectedItem = newlySelectedItem;

			SaveNewValueToSettings(newlySelectedItem);
			
			OnPropertyChanged(nameof(DisplayValue));

			// The null check matters because ItemSelected is internal and can run before any popup
			// has been shown.
			_selectorPopUp?.Close();
		}
	}
}
