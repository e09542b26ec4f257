/*
 * Sets which fields of an opportunity position can be edited while it is being edited. When no
 * product link is set and the position is not a group, the product name, item product name and
 * product number fields stay editable only while ProductGuid is empty, and they are updated again
 * each time ProductGuid changes. The tax and country fields are disabled for every position.
 */
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListener("GWOPPORTUNITYPOS", EditingOnly = true)]
    public class OpportunityPositionFieldStateListener : CoreDataObjectListenerBase
    {
        /// <summary>
        /// Remembered so the ProductGuid handler can update the object it was attached to; a later
        /// call to OnDataObjectSet replaces it.
        /// </summary>
        private ICoreDataObject _positionCoreDataObject;

        public override void OnDataObjectSet(ICoreDataObject coreDataObject)
        {
            _positionCoreDataObject = coreDataObject;

            // With a product link set, this listener neither changes the product field states nor
            // watches ProductGuid.
            if (!ProductSetFromLinkField(coreDataObject))
            {
                var coreDependentDataObject = coreDataObject as IDependentCoreDataObject;
                if (coreDependentDataObject != null && !OpportunityPositionUtils.IsGroup(coreDependentDataObject))
                {
                    SetStatesForProductFields(coreDataObject);
                    coreDataObject[FieldNames.OpportunityPosition.ProductGuid].ValueChanged += OnProductGuidChanged;
                }
            }

            // Runs for every position, including groups and positions with a product link.
            DisableTaxRateFields(coreDataObject);
        }

        private void OnProductGuidChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            SetStatesForProductFields(_positionCoreDataObject);
        }

        /// <summary>
        /// ProductGuid null or "" makes the three fields editable; any non-empty value, such as one
        /// set by picking a product, disables them.
        /// </summary>
        private void SetStatesForProductFields(ICoreDataObject positionCoreDataObject)
        {
            bool productFieldsDisabled = !string.IsNullOrEmpty(positionCoreDataObject[FieldNames.OpportunityPosition.ProductGuid].GetValue<string>());
            positionCoreDataObject[FieldNames.OpportunityPosition.ProductName].InputState = DisabledStateToFieldInputState(productFieldsDisabled);
            positionCoreDataObject[(FieldName)"ITEMPRODUCTNAME"].InputState = DisabledStateToFieldInputState(productFieldsDisabled);
            positionCoreDataObject[FieldNames.OpportunityPosition.ProductNumber].InputState = DisabledStateToFieldInputState(productFieldsDisabled);
        }

        private void DisableTaxRateFields(ICoreDataObject coreDataObject)
        {
            coreDataObject[(FieldName)"TOTALTAXAMOUNT"].InputState = DisabledStateToFieldInputState(true);
            coreDataObject[(FieldName)"TOTALGROSSAMOUNT"].InputState = DisabledStateToFieldInputState(true);
            coreDataObject[(FieldName)"TAXRATEPERCENTAGE"].InputState = DisabledStateToFieldInputState(true);
            coreDataObject[(FieldName)"TAXRATETYPE"].InputState = DisabledStateToFieldInputState(true);
            coreDataObject[(FieldName)"EXEMPTIONREASON"].InputState = DisabledStateToFieldInputState(true);
            coreDataObject[(FieldName)"COUNTRY"].InputState = DisabledStateToFieldInputState(true);
        }

        private FieldInputState DisabledStateToFieldInputState(bool disabled)
        {
            return disabled ? FieldInputState.Disabled : FieldInputState.Editable;
        }

        /// <summary>
        /// Only a null link value counts as unset; the parameter gets the position object despite
        /// its name.
        /// </summary>
        private bool ProductSetFromLinkField(ICoreDataObject opportunityCoreDataObject)
        {
            return opportunityCoreDataObject[FieldNames.OpportunityPosition.ProductLink].GetValue<Framework.Data.ValueType.ILinkValue>() != null;
        }
    }
}
