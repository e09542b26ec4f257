/*
 * Exposes a virtual ITEMPRODUCTNAME field on GWOPPORTUNITYPOS that mirrors PRODUCTNAME. Reads and
 * writes go straight through the dependent-field accessor, so both fields always show the same
 * value. The field definition copies the length and mandatory rules of PRODUCTNAME when that field
 * exists.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;
using DorvaLin.Core.Base.Resource.Strings;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler]
    public class OpportunityPositionItemProductNameFieldHandler : VirtualFieldHandler<string>
    {
        public override ObjectTypeName ObjectTypeName { get; } = "GWOPPORTUNITYPOS";
        public override FieldName FieldName { get; } = "ITEMPRODUCTNAME";
        public override DependentDataReferences Dependencies { get; } =
            DependentDataReferences.WithFields(ProductNameFieldName);

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            fieldDefinition.DisplayName = Strings.FieldTitleOpportunityPositionProductName;
            
            // If the object type has no PRODUCTNAME definition, only the display name is set, and
            // length and mandatory keep their defaults.
            if (objectTypeDefinition.Fields.TryGetValue(ProductNameFieldName, out FieldDefinition productNameFieldDefinition))
            {
                fieldDefinition.MaximumLength = productNameFieldDefinition.MaximumLength;
                fieldDefinition.Mandatory = productNameFieldDefinition.Mandatory;
            }
        }
        
        protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            return dependentFields.GetValue<string>(ProductNameFieldName);
        }

        protected override void SetValue(IDataObject dataObject, IDependentFields dependentFields, string value)
        {
            dependentFields.SetValue(ProductNameFieldName, value);
        }

        /// <summary>
        /// This field is static, so it is initialized before any instance exists. The instance
        /// initializer of Dependencies can therefore read it even though it is declared further
        /// down.
        /// </summary>
        private static readonly FieldName ProductNameFieldName = "PRODUCTNAME";
    }
}
