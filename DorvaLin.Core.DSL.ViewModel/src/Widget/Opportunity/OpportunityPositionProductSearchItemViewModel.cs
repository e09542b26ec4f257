/*
 * Item view models for a product search list share one empty base type. One kind wraps a product
 * data object and shows its keyword, product number and price display values. The other kind shows
 * only a caption taken from a resource string.
 */
using LorleRix.DomainEntity;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Base.Resource.Strings;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Opportunity
{
    public class OpportunityPositionProductSearchItemViewModel : BaseViewModel
    {
    }

    public class OpportunityPositionProductSearchProductItemViewModel : OpportunityPositionProductSearchItemViewModel
    {
        private readonly ICoreField _keywordField;
        private readonly ICoreField _productNumberField;
        private readonly ICoreField _priceField;

        /// <summary>
        /// The three fields are looked up once here. Each property below reads the field's current
        /// DisplayValue, but this class raises no change notification for them.
        /// </summary>
        public OpportunityPositionProductSearchProductItemViewModel(ICoreDataObject productCoreDataObject)
        {
            ProductCoreDataObject = productCoreDataObject;
            _keywordField = productCoreDataObject[(FieldName)"KEYWORD"];
            _productNumberField = productCoreDataObject[(FieldName)"BPRNUMBER"];
            _priceField = productCoreDataObject[(FieldName)"PRICE"];
        }

        public ICoreDataObject ProductCoreDataObject { get; }

        public string Keyword => _keywordField.DisplayValue;

        public string ProductNumber
        {
            get
            {
                // Blank or whitespace-only numbers give an empty string rather than "()", while a
                // value such as "A12" becomes "(A12)".
                if (string.IsNullOrWhiteSpace(_productNumberField.DisplayValue))
                    return string.Empty;

                return "(" + _productNumberField.DisplayValue + ")";
            }
        }

        public string Price => _priceField.DisplayValue;
    }

    public class OpportunityPositionProductSearchShowMoreItemViewModel : OpportunityPositionProductSearchItemViewModel
    {
        public string Caption => Strings.SearchListShowAllButtonLabel;
    }
}
