/*
 * Computes the virtual DESCRIPTION field of an ADDRESS record. ISCOMPANY chooses the source: TOWN1
 * for a company record, COMPNAME otherwise. All three fields are declared in DependentFieldNames
 * and read through dependentFields.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler]
    public class AddressDescriptionFieldHandler : ComputedFieldHandler<string>
    {
        public override ObjectTypeName ObjectTypeName
        {
            get { return "ADDRESS"; }
        }

        public override FieldName FieldName
        {
            get { return "DESCRIPTION"; }
        }

        public override IEnumerable<FieldName> DependentFieldNames
        {
            get { return new FieldName[] { "ISCOMPANY", "COMPNAME", "TOWN1" }; }
        }

        protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            if (dependentFields.GetValue<bool>("ISCOMPANY"))
            {
                // Both branches return the stored value unchanged, without trimming or a null
                // fallback.
                return dependentFields.GetValue<string>("TOWN1");
            }

            return dependentFields.GetValue<string>("COMPNAME");
        }
    }
}
