/*
 * Computes the virtual CAPTION field of an ADDRESS record from other fields of the same record.
 * For a company record it joins the two company-name parts with one space. Otherwise it returns
 * the full name. GetValue reads only the four fields listed in DependentFieldNames, and it reads
 * them through dependentFields rather than dataObject.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler]
    public class AddressCaptionFieldHandler : ComputedFieldHandler<string>
    {
        public override ObjectTypeName ObjectTypeName
        {
            get { return "ADDRESS"; }
        }

        public override FieldName FieldName
        {
            get { return "CAPTION"; }
        }

        public override IEnumerable<FieldName> DependentFieldNames
        {
            get { return new FieldName[] { "ISCOMPANY", "FULLNAME", "COMPNAME", "COMPNAME2" }; }
        }

        protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            if (dependentFields.GetValue<bool>("ISCOMPANY"))
            {
                string name = dependentFields.GetValue<string>("COMPNAME") ?? string.Empty;
                string name2 = dependentFields.GetValue<string>("COMPNAME2") ?? string.Empty;

                // Nulls were turned into empty strings above, so Trim only has to drop the joining
                // space when a part is missing; for example, COMPNAME "Acme" and an empty
                // COMPNAME2 give "Acme ", which is trimmed to "Acme".
                return string.Format("{0} {1}", name, name2).Trim();
            }

            // The full name is returned as read, with no trimming and no empty-string fallback.
            return dependentFields.GetValue<string>("FULLNAME");
        }
    }
}
