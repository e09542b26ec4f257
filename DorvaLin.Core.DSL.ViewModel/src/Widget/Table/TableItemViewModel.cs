/*
 * Presents a list item's underlying data object as table row values, reading one field by name per
 * call and falling back to an empty string, default value or null when there is no object.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Table
{
    using Framework.Data;
    using Framework.Data.Formatting;
    using Framework.Data.Summaries;
    using Model.Data;
    using Resource.ImageProviders;
    using LorleRix.DomainEntity;
    using List;

    public class TableItemViewModel : MassDataListItemViewModel, ITableRowValues
    {
        /// <summary>
        /// Returns the item itself, so callers reach the row accessors through this property.
        /// </summary>
        public ITableRowValues Values
        {
            get { return this; }
        }

        public TableItemViewModel(
            ICoreDataObject coreDataObject, SummaryConfiguration summaryConfiguration,
            IImageProviders imageProviders, bool navigatesForward)
            : base(coreDataObject, summaryConfiguration, imageProviders, navigatesForward)
        {
        }

        public string GetFieldDisplayValue(FieldName fieldName)
        {
            // Yields an empty string both when Object is null and when the display value is null.
            return Object?[fieldName].GetDisplayValue(ValueFormatOptions.Default) ?? string.Empty;
        }

        public T GetFieldValue<T>(FieldName fieldName)
        {
            if (Object == null)
            {
                // Gives 0 for int and null for reference types.
                return default(T);
            }

            return Object[fieldName].GetValue<T>();
        }

        public IFieldDefinition GetFieldDefinition(FieldName fieldName)
        {
            return Object?[fieldName].Definition;
        }
    }
}
