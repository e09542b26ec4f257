/*
 * Computes the read-only DESCRIPTION field of Gw Address objects from other fields of the same
 * address, and gives it a display name from the string resources. Which value is returned depends
 * on how AddressUtil classifies the address from the dependent fields.
 */
using JetBrains.Annotations;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler(Backend = XrmBackend.Gw)]
    public class AddressDescriptionFieldHandlerGw : ComputedFieldHandler<string>
    {
        public override ObjectTypeName ObjectTypeName => "ADDRESS";
        public override FieldName FieldName => "DESCRIPTION";

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            fieldDefinition.DisplayName = Strings.FieldTitleDescription;
        }

        protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            // An address classified as Company returns its TOWN1 value. Every other type,
            // including unknown ones, returns whatever AddressUtil.GetCompanyName yields.
            if (Data.Util.AddressUtil.GetAddressType(dependentFields) ==
                Data.Util.AddressUtil.AddressType.Company)
            {
                return dependentFields.GetValue<string>("TOWN1");
            }

            return Data.Util.AddressUtil.GetCompanyName(dependentFields);
        }

        /// <summary>
        /// Lists the fields read here and by the AddressUtil helpers through dependentFields; TOWN1
        /// is read directly, and the others feed the type check and company name.
        /// </summary>
        public override DependentDataReferences Dependencies { get; } =
            DependentDataReferences.WithFields("GWISCOMPANY", "GWISCONTACT", "COMPNAME", "COMPNAME2", "TOWN1");
    }
}
