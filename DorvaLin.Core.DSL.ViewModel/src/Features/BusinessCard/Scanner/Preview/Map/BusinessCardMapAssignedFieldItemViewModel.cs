/*
 * Read-only list item view model for a business card field that has a value. Its three values are
 * fixed at construction.
 */
using DorvaLin.Core.Framework.Common.Binding;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Preview.Map
{
    public class BusinessCardMapAssignedFieldItemViewModel : BaseViewModel
    {
        public string FieldId { get; }
        public string FieldName { get; }
        public string FieldValue { get; }

        public BusinessCardMapAssignedFieldItemViewModel(string fieldId, string fieldName, string fieldValue)
        {
            FieldId = fieldId;
            FieldName = fieldName;
            FieldValue = fieldValue;
        }
    }
}
