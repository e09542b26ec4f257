/*
 * Holds a starting point made of a free-text address and a country, which is kept both as an ISO
 * code and as a display name. The country is set either by the selector dialog or by the public
 * SelectCountry overload with a code. SelectCountryCommand and the dropdown action button both
 * open the dialog, and the dialog calls back the private SelectCountry with the chosen entry. The
 * public overload looks up the name in the country repository. Each property setter raises its own
 * change notification.
 */
using System.Collections.Generic;
using System.Windows.Input;
using DorvaLin.Core.Base.Resource.Countries;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Map
{
    public class StartingPointViewModel : WidgetViewModel
    {
        private readonly CountrySelectorDialog _countrySelectorDialog;
        private readonly ICountryRepository _countryRepository;

        private string _country;

        public string Country
        {
            get { return _country; }
            // The setter is private, so only the two SelectCountry overloads change the country
            // pair.
            private set
            {
                _country = value;
                OnPropertyChanged(nameof(Country));
            }
        }

        private string _countryCode;

        public string CountryCode
        {
            get { return _countryCode; }
            private set
            {
                _countryCode = value;
                OnPropertyChanged(nameof(CountryCode));
            }
        }

        private string _address;

        public string Address
        {
            get { return _address; }
            set
            {
                _address = value;
                OnPropertyChanged(nameof(Address));
            }
        }

        public string AddressCaption => Strings.ProximitySearchAddressCaption;
        public string CountryCaption => Strings.ProximitySearchCountryCaption;

        public IReadOnlyCollection<FieldActionButtonViewModel> CountryActionButtons { get; }

        public ICommand SelectCountryCommand => new SimpleCommand(ShowCountrySelector);

        public StartingPointViewModel(CountrySelectorDialog countrySelectorDialog, ICountryRepository countryRepository)
        {
            _countrySelectorDialog = countrySelectorDialog;
            _countryRepository = countryRepository;

            // The single dropdown button sits above the field line and opens the same selector as
            // SelectCountryCommand.
            CountryActionButtons = new List<FieldActionButtonViewModel>
            {
                new FieldActionButtonViewModel(
                    "icon_dropdown_blue",
                    ShowCountrySelector,
                    ActionButtonType.AboveTheLine),
            };
        }

        private void ShowCountrySelector()
        {
            // The current code and the country caption are passed in, and the chosen entry comes
            // back through SelectCountry(CountryEntry).
            _countrySelectorDialog.Show(CountryCode, SelectCountry, CountryCaption);
        }

        private void SelectCountry(CountryEntry countryEntry)
        {
            CountryCode = countryEntry.IsoCode;
            Country = countryEntry.Name;
        }

        public void SelectCountry(string countryCode)
        {
            CountryCode = countryCode;
            // The code is stored even when the lookup fails, and in that case Country keeps its
            // earlier value.
            if (_countryRepository.TryGetCountryNameFromIsoCode(countryCode, out var countryName))
                Country = countryName;
        }
    }
}
