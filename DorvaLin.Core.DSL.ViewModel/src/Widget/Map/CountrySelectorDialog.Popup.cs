using System;
using System.Collections.Generic;
using DorvaLin.Core.Base.Resource.Countries;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Map
{
    public partial class CountrySelectorDialog
    {
        /// <summary>
        /// Shows the countries in a selector popup under the caption; picking one closes the popup
        /// and hands the chosen country to the action.
        /// </summary>
        private void Show(IEnumerable<CountrySelectorItem> countrySelectorItems, CountrySelectorItem selectedItem,
            Action<CountryEntry> countrySelectedAction, string caption)
        {
            PopupViewModel popup = null;
            var selector = new SelectorViewModel(
                new SimpleCommand<CountrySelectorItem>(item =>
                {
                    popup?.Close();
                    countrySelectedAction(item.CountryEntry);
                }),
                countrySelectorItems,
                selectedItem);

            popup = _popupViewModelFactory.CreateFromWidget(selector, null, caption, Array.Empty<DialogPopupButton>());
            _windowManager.ShowPopup(popup);
        }
    }
}
