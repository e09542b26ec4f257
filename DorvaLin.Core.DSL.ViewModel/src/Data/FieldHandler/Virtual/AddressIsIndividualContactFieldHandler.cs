/*
 * Two handlers compute the ADDRESS field ISINDIVIDUALCONTACT, one for each backend value in the
 * VirtualFieldHandler attribute. Each reads only the fields it lists in Dependencies.
 */
using VelreRa.Extensions;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;
using LorleRix.Backend.Interface.Server;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler(Backend = LorleRix.Backend.Server.XrmBackend.Gw)]
    public class AddressIsIndividualContactFieldHandlerGw : ComputedFieldHandler<bool>
    {
        public override ObjectTypeName ObjectTypeName => (ObjectTypeName) "ADDRESS";
        public override FieldName FieldName => (FieldName) "ISINDIVIDUALCONTACT";

        public override DependentDataReferences Dependencies =>
            DependentDataReferences.WithFields(new[] {(FieldName) "GWISCOMPANY", (FieldName) "GWISCONTACT"})
            ;

        /// <summary>
        /// The Gw contact-person handler returns false whenever GWISCOMPANY is true, so a true
        /// result here always pairs with a false ISCONTACTPERSON.
        /// </summary>
        protected override bool GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            var isCompany = dependentFields.GetValue<bool>((FieldName) "GWISCOMPANY");
            var isContact = dependentFields.GetValue<bool>((FieldName) "GWISCONTACT");

            return isCompany && isContact;
        }
    }

    [VirtualFieldHandler(Backend = LorleRix.Backend.Server.XrmBackend.Open)]
    public class AddressIsIndividualContactFieldHandlerOpen : ComputedFieldHandler<bool>
    {
        public override ObjectTypeName ObjectTypeName => (ObjectTypeName) "ADDRESS";
        public override FieldName FieldName => (FieldName) "ISINDIVIDUALCONTACT";

        public override DependentDataReferences Dependencies =>
            DependentDataReferences.WithFields(new[] {(FieldName) "ISORGANISATION", (FieldName) "PRIMARYORGANISATION"});

        /// <summary>
        /// Complements the Open contact-person handler. For an address with ISORGANISATION false, a
        /// null or empty PRIMARYORGANISATION makes this true and ISCONTACTPERSON false, and a
        /// non-empty one does the reverse; with ISORGANISATION true, both are false.
        /// </summary>
        protected override bool GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            var companyIndicator = dependentFields.GetValue<bool>((FieldName) "ISORGANISATION");
            var organisationExisting =
                !string.IsNullOrEmpty(dependentFields.GetValue<string>((FieldName) "PRIMARYORGANISATION"));

            return !companyIndicator && !organisationExisting;
        }
    }
}
