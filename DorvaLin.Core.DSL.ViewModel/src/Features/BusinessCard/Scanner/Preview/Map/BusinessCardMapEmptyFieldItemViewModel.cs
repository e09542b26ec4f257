/*
 * Read-only list item view model for a business card field that has an id and name but no value.
 */
using DorvaLin.Core.Framework.Common.Binding;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Scanner.Preview.Map
{
    public class BusinessCardMapEmptyFieldItemViewModel : BaseViewModel
    {
        public string FieldId { get; }
        public string FieldName { get; }

        public BusinessCardMapEmptyFieldItemViewModel(string fieldId, string fieldName)
        {
            FieldId = fieldId;
            FieldName = fieldName;
        }
    }
}
