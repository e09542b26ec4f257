/*
 * Shows a nullable decimal taken from a delegated field as a read-only string: the formatted
 * amount followed by the object's CURRENCYNAT value. ExtendFieldDefinition forces the field type
 * to String. It also builds a private decimal field definition, which GetValue passes to the value
 * formatter, so it must run before any value is read. That definition defaults to precision 19 and
 * scale 2. It takes both values from the MAINTENANCEAMOUNT field of the ITDSA object type when
 * that type and field are found. SetValue ignores writes.
 */
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Formatting;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    public abstract class ServiceAgreementPriceInfoFieldHandlerBase : DelegatingFieldHandler<string, decimal?>
    {
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IValueFormatterService _valueFormatterService;
        /// <summary>
        /// Built by InitializeFormatFieldDefinition and read by GetValue; it stays null until
        /// ExtendFieldDefinition has been called.
        /// </summary>
        private FieldDefinition _formatFieldDefinition;

        public override FieldType FieldType => FieldType.String;
        public override CustomFieldType CustomFieldType => CustomFieldType.None;
        /// <summary>
        /// Declaring CURRENCYNAT as a dependency is what lets GetValue read it from
        /// dependentFields.
        /// </summary>
        public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields("CURRENCYNAT");

        protected ServiceAgreementPriceInfoFieldHandlerBase(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IValueFormatterService valueFormatterService)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _valueFormatterService = valueFormatterService;
        }

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            fieldDefinition.FieldType = FieldType.String;
            InitializeFormatFieldDefinition();
        }

        protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            var value = GetDelegatedFieldValue(dataObject);
            if (value == null)
            {
                return string.Empty;
            }

            var currency = dependentFields.GetValue<string>("CURRENCYNAT");
            // If the currency is null or empty, the concatenation ends in a single space, which
            // Trim removes, leaving only the formatted amount.
            return string.Format(_valueFormatterService.Format(value, _formatFieldDefinition) + " " + currency).Trim();
        }

        protected override void SetValue(IDataObject dataObject, IDependentFields dependentFields, string value)
        {
            // values are only computed
        }

        private void InitializeFormatFieldDefinition()
        {
            _formatFieldDefinition = new FieldDefinition(FieldName, FieldType.Decimal, CustomFieldType.None)
            {
                Precision = 19,
                Scale = 2
            };

            // If ITDSA is unknown, or it has no MAINTENANCEAMOUNT field, the 19/2 defaults set
            // above stay in place.
            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition("ITDSA", out var serviceObjectTypeDefinition))
            {
                return;
            }

            if (serviceObjectTypeDefinition.Fields.TryGetValue("MAINTENANCEAMOUNT", out var amountFieldDefinition))
            {
                _formatFieldDefinition.Precision = amountFieldDefinition.Precision;
                _formatFieldDefinition.Scale = amountFieldDefinition.Scale;
            }
        }
    }
}
