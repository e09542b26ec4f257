/*
 * Computes the ICON field of Open Address objects as an icon URL for the address's own record. It
 * mirrors the Gw handler but classifies the address from the Open backend's organisation fields.
 */
using JetBrains.Annotations;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Common.Resources;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler(Backend = XrmBackend.Open)]
    public class AddressIconFieldHandlerOpen : ComputedFieldHandler<string>
    {
        public override ObjectTypeName ObjectTypeName => "ADDRESS";
        public override FieldName FieldName => "ICON";

        protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            // Maps the AddressUtil type to an icon: no subtype for a single contact,
            // "contactperson" or "company" otherwise. Unrecognised types give an empty string.
            switch (AddressUtil.GetAddressType(dependentFields))
            {
                case AddressUtil.AddressType.SingleContact:
                    return CreateIcon(dataObject);
                case AddressUtil.AddressType.ContactPerson:
                    return CreateIcon(dataObject, "contactperson");
                case AddressUtil.AddressType.Company:
                    return CreateIcon(dataObject, "company");
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Throws InvalidCastException if the data object is not an IReferableObject, since its
        /// GGUID is needed to build the URL.
        /// </summary>
        string CreateIcon(IDataObject dataObject, string subType = null)
        {
            return CrossIconUrls.CreateDataObjectIconUrl(ObjectTypeNames.Address, ((IReferableObject)dataObject).GGUID, subType);
        }

        /// <summary>
        /// These two organisation fields are all AddressUtil needs here to tell companies, contact
        /// persons and single contacts apart.
        /// </summary>
        public override DependentDataReferences Dependencies { get; } =
            DependentDataReferences.WithFields("ISORGANISATION", "PRIMARYORGANISATION");
    }
}
