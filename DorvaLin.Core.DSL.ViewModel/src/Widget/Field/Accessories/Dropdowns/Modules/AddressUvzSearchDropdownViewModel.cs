/*
 * Gives an address field a dropdown that searches a backend company register as the user types,
 * and fills the address record from the company the user picks. GetItemsAsync passes the editor
 * text to ExecuteUvzCompanyNameSearch. That method returns one result item per returned data
 * object, or a single no-result item when nothing matches. OnItemSelectedAsync writes the picked
 * caption into the field. For a result item it then passes the item's EbidNumber to
 * FillFieldsFromSelectedItemAsync, which fetches the full company info and copies it into
 * CoreDataObject. Any failure while filling is reported in an error dialog on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Resource.Countries;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Controls.List;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;
using DorvaLin.Core.Base.Resource.Strings;
using VelreRa.Util;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.Accessories.Dropdowns.Modules
{
    public class AddressUvzSearchDropdownViewModel : FieldDropdownViewModel
    {
        private readonly IBackend _backend;
        private readonly ICountryRepository _countryRepository;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly IWindowManager _windowManager;

        public AddressUvzSearchDropdownViewModel(IMainThreadDispatcher mainThreadDispatcher,
            IDelayedExecutorFactory delayedExecutorFactory, IBackend backend, IWindowManager windowManager,
            ICountryRepository countryRepository) : base(mainThreadDispatcher, delayedExecutorFactory)
        {
            _mainThreadDispatcher = mainThreadDispatcher;
            _backend = backend;
            _windowManager = windowManager;
            _countryRepository = countryRepository;
        }

        protected override async Task<IEnumerable<ICrossListItem>> GetItemsAsync(string editorValue,
            CancellationToken cancellationToken = default)
        {
            return await ExecuteUvzCompanyNameSearch(editorValue, cancellationToken);
        }

        protected override async Task OnItemSelectedAsync(ICrossListItem item)
        {
            await base.OnItemSelectedAsync(item);
            // The no-result placeholder is selectable, but picking it only runs the base handling.
            // The field value stays as typed and no fields are filled.
            if (item is AddressUvzSearchDropdownEmptyItemViewModel)
            {
                return;
            }

            SetValue(item.Caption);
            // The as-cast yields null for any other item type. FillFieldsFromSelectedItemAsync
            // then returns at once because the number is null.
            var resultItem = item as AddressUvzSearchDropdownResultItemViewModel;
            await FillFieldsFromSelectedItemAsync(resultItem?.EbidNumber);
        }

        private async Task<IEnumerable<ICrossListItem>> ExecuteUvzCompanyNameSearch(string searchTerm,
            CancellationToken cancellationToken = default)
        {
            // Terms under three characters never reach the backend. For example, "ab" or null
            // returns an empty list, while "abc" runs a search.
            if (string.IsNullOrEmpty(searchTerm) || searchTerm.Length < 3)
            {
                return Array.Empty<ICrossListItem>();
            }

            try
            {
                var dataObjectList = await _backend.UvzCompanyNameSearch(searchTerm, cancellationToken);
                // A null list and a list with no objects are treated alike and produce the
                // placeholder built from the search term. Select is lazy, so result items are
                // created when the caller enumerates the sequence.
                return dataObjectList != null && dataObjectList.Objects.Any()
                    ? dataObjectList.Objects.Select(dataObject =>
                        new AddressUvzSearchDropdownResultItemViewModel(_countryRepository, dataObject))
                    : new AddressUvzSearchDropdownEmptyItemViewModel(searchTerm).Yield();
            }
            catch (RequestCanceledException)
            {
                // Backend cancellation is rethrown as the standard OperationCanceledException so
                // callers can handle it like any other task cancellation. All other exceptions
                // propagate unchanged.
                throw new OperationCanceledException();
            }
        }

        internal async Task FillFieldsFromSelectedItemAsync(string ebidNumber)
        {
            if (string.IsNullOrEmpty(ebidNumber))
            {
                return;
            }

            try
            {
                var uvzCompanyInfo = await _backend.GetUvzCompanyInfo(ebidNumber);

                // StandardAddressIndex is reset to 0 before the address fields are written. Each
                // write goes through CheckRightAndSetValue.
                CoreFieldUtils.CheckRightAndSetValue(CoreDataObject[FieldNames.Address.StandardAddressIndex], 0);
                // A field is written only when the company info holds a non-null value for it, so
                // absent fields keep their earlier contents. Phone uses index 10, Fax and Email
                // use index 5, and the other indexed fields use index 1.
                CopyFieldValue(uvzCompanyInfo, FieldNames.Address.Street.Index(1));
                CopyFieldValue(uvzCompanyInfo, FieldNames.Address.Country.Index(1));
                CopyFieldValue(uvzCompanyInfo, FieldNames.Address.Zip.Index(1));
                CopyFieldValue(uvzCompanyInfo, FieldNames.Address.Town.Index(1));
                CopyFieldValue(uvzCompanyInfo, FieldNames.Address.CompanyName);
                CopyFieldValue(uvzCompanyInfo, FieldNames.Address.Phone.Index(10));
                CopyFieldValue(uvzCompanyInfo, FieldNames.Address.Fax.Index(5));
                CopyFieldValue(uvzCompanyInfo, FieldNames.Address.Email.Index(5));
                CopyFieldValue(uvzCompanyInfo, FieldNames.Address.Website.Index(1));
                // State is cleared unconditionally rather than copied, so a state from an earlier
                // address is not kept alongside the new company data.
                CoreFieldUtils.CheckRightAndSetValue(CoreDataObject[FieldNames.Address.State.Index(1)], string.Empty);
                CopyFieldValue(uvzCompanyInfo, FieldNames.Address.POBox.Index(1));
                CopyFieldValue(uvzCompanyInfo, FieldNames.Address.POBoxZip.Index(1));
                CopyFieldValue(uvzCompanyInfo, FieldNames.Address.Suburb.Index(1));
                CopyFieldValue(uvzCompanyInfo, FieldNames.Address.RegistrationNumber);
                CopyFieldValue(uvzCompanyInfo, FieldNames.Address.RegistrationCourt);
                CopyFieldValue(uvzCompanyInfo, FieldNames.Address.TurnoverTaxId);

                // The address type is read after the copies above, so it reflects the record as
                // just filled. EbidNumber and EbidStatus are copied only when the type is Company.
                var addressType = AddressUtil.GetAddressType(CoreDataObject);
                if (addressType == AddressUtil.AddressType.Company)
                {
                    CopyFieldValue(uvzCompanyInfo, FieldNames.Address.EbidNumber);
                    CopyFieldValue(uvzCompanyInfo, FieldNames.Address.EbidStatus);
                }
            }
            catch
            {
                // Every exception from the fetch or the copies lands here, and fields written
                // before the failure remain set. Invoke runs the dialog on the main thread,
                // because the await continuation may resume on another thread.
                _mainThreadDispatcher.Invoke(() =>
                {
                    _windowManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageUnknownError);
                });
            }
        }

        private void CopyFieldValue(UvzCompanyInfo uvzCompanyInfo, FieldName fieldName)
        {
            if (uvzCompanyInfo.TryGetField(fieldName, out var fieldValue) && fieldValue != null)
            {
                CoreFieldUtils.CheckRightAndSetValue(CoreDataObject[fieldName], fieldValue);
            }
        }

        /// <summary>
        /// Placeholder shown when a search returns nothing. It has a caption only: no description,
        /// no icon and no arrow.
        /// </summary>
        internal class AddressUvzSearchDropdownEmptyItemViewModel : BaseViewModel, ICrossListItem
        {
            private readonly string _searchTerm;

            public AddressUvzSearchDropdownEmptyItemViewModel(string searchTerm)
            {
                // A null term is stored as an empty string, so Caption always passes a non-null
                // value to CreateNoSearchResultMessage.
                _searchTerm = searchTerm ?? string.Empty;
            }

            public string Caption => SearchUtils.CreateNoSearchResultMessage(_searchTerm);

            public string Description => string.Empty;

            public ICrossImage Icon => null;

            public bool NavigationArrowVisible => false;
        }

        /// <summary>
        /// Wraps one search-result data object. Caption supplies the company name that is written
        /// into the field, and EbidNumber is the key used to fetch full details.
        /// </summary>
        private class AddressUvzSearchDropdownResultItemViewModel : BaseViewModel, ICrossListItem
        {
            private readonly ICountryRepository _countryRepository;
            private readonly IDataObject _dataObject;

            public AddressUvzSearchDropdownResultItemViewModel(ICountryRepository countryRepository,
                IDataObject dataObject)
            {
                _countryRepository = countryRepository;
                _dataObject = dataObject;
            }

            public string Caption => _dataObject.GetField<string>(FieldNames.Address.CompanyName);

            public string Description => GenerateDescription();

            /// <summary>
            /// The icon is loaded once per item when it is constructed, not on each read.
            /// </summary>
            public ICrossImage Icon { get; } = CrossImage.FromResource("item_uvz");

            public string EbidNumber => _dataObject.GetField<string>(FieldNames.Address.EbidNumber);

            public bool NavigationArrowVisible => false;

            /// <summary>
            /// Builds the description as "country name, town". If the town is "Berlin" and the
            /// country code resolves to "Germany", the result is "Germany, Berlin". If no name
            /// resolves, it is "Berlin". If there is no town, it is "Germany". If neither is
            /// present, it is empty.
            /// </summary>
            private string GenerateDescription()
            {
                var town = _dataObject.GetField<string>(FieldNames.Address.Town.Index(1)) ?? string.Empty;
                var country = _dataObject.GetField<string>(FieldNames.Address.Country.Index(1));

                string countryName;
                // The country name is empty when the code is missing or the repository lookup
                // fails. In the failure case, the value the lookup wrote to its out parameter is
                // discarded.
                if (string.IsNullOrEmpty(country) ||
                    !_countryRepository.TryGetCountryNameFromIsoCode(country, out countryName))
                {
                    countryName = string.Empty;
                }

                if (countryName == string.Empty)
                {
                    return town;
                }

                if (town == string.Empty)
                {
                    return countryName;
                }

                return countryName + ", " + town;
            }
        }
    }
}
