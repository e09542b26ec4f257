/*
 * Two handlers compute the ADDRESS field ISCONTACTPERSON, one for each backend value in the
 * VirtualFieldHandler attribute. Each lists in Dependencies exactly the fields its GetValue reads.
 */
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;
using LorleRix.Backend.Interface.Server;
using VelreRa.Extensions;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler(Backend = LorleRix.Backend.Server.XrmBackend.Gw)]
    public class AddressIsContactPersonFieldHandlerGw : ComputedFieldHandler<bool>
    {
        public override ObjectTypeName ObjectTypeName => (ObjectTypeName) "ADDRESS";
        public override FieldName FieldName => (FieldName) "ISCONTACTPERSON";

        public override DependentDataReferences Dependencies =>
            DependentDataReferences.WithFields(new[] {(FieldName) "GWISCOMPANY"});

        /// <summary>
        /// True whenever GWISCOMPANY is false, with no further condition.
        /// </summary>
        protected override bool GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            return !dependentFields.GetValue<bool>((FieldName) "GWISCOMPANY");
        }
    }

    [VirtualFieldHandler(Backend = LorleRix.Backend.Server.XrmBackend.Open)]
    public class AddressIsContactPersonFieldHandlerOpen : ComputedFieldHandler<bool>
    {
        public override ObjectTypeName ObjectTypeName => (ObjectTypeName) "ADDRESS";
        public override FieldName FieldName => (FieldName) "ISCONTACTPERSON";

        public override DependentDataReferences Dependencies =>
            DependentDataReferences.WithFields(new[] {(FieldName) "ISORGANISATION", (FieldName) "PRIMARYORGANISATION"});

        /// <summary>
        /// True only for an address that is not an organisation but names a primary organisation.
        /// ISORGANISATION false with PRIMARYORGANISATION "X" gives true, while a null or empty
        /// PRIMARYORGANISATION, or ISORGANISATION true, gives false.
        /// </summary>
        protected override bool GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            var companyIndicator = dependentFields.GetValue<bool>((FieldName) "ISORGANISATION");
            var organisationExisting =
                !string.IsNullOrEmpty(dependentFields.GetValue<string>((FieldName) "PRIMARYORGANISATION"));

            return !companyIndicator && organisationExisting;
        }
    }
}
