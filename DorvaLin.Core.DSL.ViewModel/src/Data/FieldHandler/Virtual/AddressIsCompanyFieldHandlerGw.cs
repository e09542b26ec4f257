/*
 * Derives the ISCOMPANY field of ADDRESS objects for the Gw backend from the two stored flags
 * listed in Dependencies. AddressFullTitleFieldHandler reads this ISCOMPANY value to decide
 * whether to build a title.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.Backend.Interface.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    /// <summary>
    /// Computed only on the client. An address counts as a company only when GWISCOMPANY is set and
    /// GWISCONTACT is not.
    /// </summary>
    [VirtualFieldHandler(Backend = LorleRix.Backend.Server.XrmBackend.Gw)]
    public class AddressIsCompanyFieldHandlerGw : ComputedFieldHandler<bool>
    {
        public override ObjectTypeName ObjectTypeName
        {
            get { return "ADDRESS"; }
        }

        public override FieldName FieldName
        {
            get { return "ISCOMPANY"; }
        }

        public override DependentDataReferences Dependencies
        {
            // GetValue reads exactly these two fields, so this list must change together with it.
            get { return DependentDataReferences.WithFields(new FieldName[] { "GWISCOMPANY", "GWISCONTACT" }); }
        }

        protected override bool GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            bool companyFlag = dependentFields.GetValue<bool>("GWISCOMPANY");
            bool contactFlag = dependentFields.GetValue<bool>("GWISCONTACT");

            // For example, both flags true gives false, so AddressFullTitleFieldHandler then
            // builds a title for the address as for a person.
            return companyFlag && !contactFlag;
        }
    }
}
