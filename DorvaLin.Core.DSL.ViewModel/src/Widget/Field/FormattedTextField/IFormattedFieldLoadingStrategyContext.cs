/*
 * Holds the state that a formatted field's loading and saving strategies share: the data objects
 * and field, the raw and formatted values, the loaded message and the warning cause. Several
 * members have setters, so a strategy can write its results back.
 */
using VelreRa.Rest;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.FormattedTextField
{
    public interface IFormattedFieldLoadingStrategyContext
    {
        ICoreDataObject CoreDataObject { get; }
        string FormattedValue { get; set; }
        bool HasHtmlValue { get; }
        ZaldetorMimeMessage FormattedContent { get; set; }
        FieldName FieldName { get; }
        SavingDataObject SavingDataObject { get; }
        IContextItemWithDataObject ContextItem { get; }
        IFieldDefinition FieldDefinition { get; }
        string Value { get; set; }
        FormattedTextFieldWarningCause WarningCause { get; set; }
    }
}
