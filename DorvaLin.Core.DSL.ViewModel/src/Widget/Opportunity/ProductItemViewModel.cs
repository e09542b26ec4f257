/*
 * Exposes a product data object's keyword, number and price as display strings for binding. The
 * three fields are looked up once in the constructor, and their DisplayValue is read on each
 * property get.
 */
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Opportunity
{
    public class ProductItemViewModel : BaseViewModel
    {
        public ICoreDataObject ProductCoreDataObject { get; }

        private readonly ICoreField _keywordField;
        private readonly ICoreField _productNumberField;
        private readonly ICoreField _priceField;

        public string Keyword => _keywordField.DisplayValue;

        public string ProductNumber
        {
            get
            {
                // A null, empty or whitespace-only number yields an empty string; any other value
                // is wrapped in parentheses, so "4711" is shown as "(4711)".
                if (string.IsNullOrWhiteSpace(_productNumberField.DisplayValue) || string.IsNullOrEmpty(_productNumberField.DisplayValue))
                {
                    return string.Empty;
                }
                else
                {
                    return "(" + _productNumberField.DisplayValue + ")";
                }
            }
        }

        public string Price => _priceField.DisplayValue;

        public ProductItemViewModel(ICoreDataObject productCoreDataObject)
        {
            ProductCoreDataObject = productCoreDataObject;

            // The field objects are resolved once here, so every later property read goes to these
            // same field instances.
            _keywordField = productCoreDataObject[(FieldName)"KEYWORD"];
            _productNumberField = productCoreDataObject[(FieldName)"BPRNUMBER"];
            _priceField = productCoreDataObject[(FieldName)"PRICE"];
        }
    }
}
