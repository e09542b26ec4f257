/*
 * Opens a country picker popup. Every country from the repository is wrapped as a selector item,
 * and the entry whose ISO code matches the given code is marked as selected. The list and that
 * selection are then handed to the Show overload that takes items, along with the callback and
 * caption.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Countries;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using Color = DorvaLin.Core.Base.Resource.Color;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Map
{
    public partial class CountrySelectorDialog
    {
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly IWindowManager _windowManager;
        private readonly ICountryRepository _countryRepository;

        public CountrySelectorDialog(IPopupViewModelFactory popupViewModelFactory,
                                     IWindowManager windowManager,
                                     ICountryRepository countryRepository)
        {
            _popupViewModelFactory = popupViewModelFactory;
            _windowManager = windowManager;
            _countryRepository = countryRepository;
        }

        public virtual void Show(string countryCode, Action<CountryEntry> countrySelectedAction, string caption)
        {
            // Builds a fresh list on every call, so the picker reflects the repository's Countries
            // at the time it opens.
            List <CountrySelectorItem> countrySelectorItems = _countryRepository.Countries.Select(countryEntry => new CountrySelectorItem(countryEntry)).ToList();

            // The comparison ignores case, so "de" matches an entry whose IsoCode is "DE". When
            // nothing matches, selectedItem is null and no entry is preselected.
            CountrySelectorItem selectedItem = countrySelectorItems.FirstOrDefault(item => string.Equals(countryCode, item.Id, StringComparison.OrdinalIgnoreCase));

            Show(countrySelectorItems, selectedItem, countrySelectedAction, caption);
        }

        /// <summary>
        /// Adapts a CountryEntry to ISelectorItem: Id is the ISO code and Name the display name. No
        /// icon is supplied, and Color is never assigned, so it keeps its default.
        /// </summary>
        private class CountrySelectorItem: ISelectorItem
        {
            public CountryEntry CountryEntry { get; }

            public string Id => CountryEntry.IsoCode;

            public string Name => CountryEntry.Name;

            public ICrossImage Icon => null;

            public Color Color { get; }

            public CountrySelectorItem(CountryEntry countryEntry)
            {
                CountryEntry = countryEntry;
            }
        }
    }
}
