/*
 * Drives a search field widget that shows a caption and, when tapped, opens a smart-search list in
 * a modal overlay, then navigates the owning form to the picked object. The widget counts as
 * visible only while session settings enable smart search and its owning form has no popup style.
 * Before the popup opens, the list gets the definition's object-type filter and the last search
 * term. After the popup closes, the list's term is saved back and shown as the caption. A picked
 * object is loaded again from the repository by type and GGUID before navigation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Layout.Popup.Custom;
using DorvaLin.Core.Framework.Widget;

using LorleRix.DomainEntity;


namespace DorvaLin.Core.DSL.ViewModel.Widget.Search.SmartSearch
{
    public class SmartSearchFieldViewModel : WidgetViewModel<ISmartSearchFieldDefinition>
    {
        private readonly ICustomPopupFactory _customPopupFactory;
        private readonly ISession _session;
        private readonly INavigationHelper _navigationHelper;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IDialogManager _dialogManager;
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly IAppConstructFactory _appConstructFactory;

        /// <summary>
        /// Last term taken back from the popup; it is kept between openings and takes the place of
        /// the caption while it is non-empty.
        /// </summary>
        private string _searchTerm;

        /// <summary>
        /// Order is last search term, then definition caption, then the placeholder: with term
        /// "pump" the field shows "pump" even when the definition has a caption.
        /// </summary>
        public string Caption => GetCaption();

        public ICommand OpenSearchCommand { get; }

        public SmartSearchFieldViewModel(
            ICustomPopupFactory customPopupFactory,
            ISession session,
            INavigationHelper navigationHelper,
            IDeviceInfoProvider deviceInfoProvider,
            IDialogManager dialogManager,
            IDataObjectRepository dataObjectRepository,
            IAppConstructFactory appConstructFactory)
        {
            _customPopupFactory = customPopupFactory;
            _session = session;
            _navigationHelper = navigationHelper;
            _deviceInfoProvider = deviceInfoProvider;
            _dialogManager = dialogManager;
            _dataObjectRepository = dataObjectRepository;
            _appConstructFactory = appConstructFactory;

            OpenSearchCommand = new AsyncCommand(OpenSmartSearchDialogAsync);

            // Adds SmartSearchAvailable to the conditions that decide the widget's visibility.
            VisibilityAggregator.AddConditionFunc(SmartSearchAvailable);
        }

        private bool SmartSearchAvailable()
        {
            // Missing smart-search settings count as inactive, and with no owner form the popup
            // check still passes because the null-conditional yields null.
            return (_session.Settings.SmartSearch?.IsActive ?? false) && OwnerForm?.PopupStyle == null;
        }
        
        private string GetCaption()
        {
            if (!String.IsNullOrEmpty(_searchTerm))
            {
                return _searchTerm;
            }

            if (!String.IsNullOrEmpty(Definition?.Caption))
            {
                return Definition?.Caption;
            }

            return Strings.SearchPlaceholder;
        }

        private async Task OpenSmartSearchDialogAsync()
        {
            // don't continue if we have no connection
            if (!_deviceInfoProvider.ConnectionToTheServerAvailable)
            {

                // show dialog
                //
                _dialogManager.ShowDialog(
                    title: Strings.DialogHintTitle,
                    text: Strings.ErrorMessageSearchRequiresInternetConnection);
                // Without a connection no popup opens, and the saved term and caption stay as they
                // were.
                return;
            }

            var viewModel = _appConstructFactory.Create<SmartSearchFieldListViewModel, SmartSearchFieldListViewModel>();
            // The filter is set before the term, so assigning it does not yet trigger a search of
            // its own.
            if (TryGetObjectTypeFilter(out IEnumerable<ObjectTypeName> filter))
            {
                viewModel.ObjectTypeFilter = filter;
            }

            // restore state
            //
            if (!String.IsNullOrEmpty(_searchTerm))
            {
                viewModel.SearchTerm = _searchTerm;
            }


            // The popup title falls back to the generic search title when the definition caption
            // is missing or empty.
            ModalFormResult result = await _customPopupFactory
                .CreateOverlayPopup(new SmartSearchFieldFormContent(
                    String.IsNullOrEmpty(Definition?.Caption?.Value) ? Strings.SearchFormTitle :
                    Definition.Caption.Value,
                    viewModel))
                .ShowModalAsync();

            // Only a positive result that carries an ICoreDataObject leads to navigation; a cancel
            // or any other result goes straight to saving the term.
            if (result?.Type == ModalFormResultType.Positive)
            {
                if (result.TryGetResultObject(out ICoreDataObject selectedDataObject))
                {
                    await NavigateAsync(selectedDataObject);
                }
            }

            // save state
            //
            _searchTerm = viewModel.SearchTerm;
            UpdateCaption();
        }

        private bool TryGetObjectTypeFilter(out IEnumerable<ObjectTypeName> filter)
        {
            filter = null;

            // The Select below is deferred; the list view model's setter turns it into an array.
            if (Definition?.RelevantObjectTypes != null && Definition.RelevantObjectTypes.Any())
            {
                // Each relevant type contributes the name of its Value, for example two configured
                // types give a two-name filter.
                filter = Definition.RelevantObjectTypes.Select(type => type.Value.Name);
            }

            return filter != null;
        }

        private async Task NavigateAsync(ICoreDataObject coreDataObject)
        {
            // Without an owning form there is nothing to navigate from, so the selection is
            // dropped after the popup closes.
            if (OwnerForm != null)
            {
                await ExecuteWithProgressAsync(async () =>
                {
                    // Navigation uses the object fetched from the repository by the result's type
                    // and GGUID, not the search result itself.
                    var dataObject = await _dataObjectRepository.GetAsync(coreDataObject.ObjectType, coreDataObject.GGUID);
                    _navigationHelper.NavigateTo(dataObject, OwnerForm);
                });
            }
        }

        private void UpdateCaption()
        {
            // Caption is computed, so raising this change makes bindings call GetCaption again.
            OnPropertyChanged(nameof(Caption));
        }
    }
}
