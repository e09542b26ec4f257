/*
 * Keeps the stored ProductName field of OpportunityPosition and replaces only its display name. It
 * uses the same caption as the virtual ITEMPRODUCTNAME field, so both appear under one title.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Base.Resource.Strings;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler]
    public class OpportunityPositionProductNameFieldHandler : DatabaseExtendingFieldHandler
    {
        public OpportunityPositionProductNameFieldHandler() : base(ObjectTypeNames.OpportunityPosition, FieldNames.OpportunityPosition.ProductName) {}

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            fieldDefinition.DisplayName = Strings.FieldTitleOpportunityPositionProductName;
        }
    }
}
