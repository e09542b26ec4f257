/*
 * Builds the display caption of a product usage record from its product text, adding the serial
 * number when the session's ticket settings ask for it. Dependencies names the product and serial
 * number fields, and the framework hands their values to GetValue through dependentFields.
 * ExtendFieldDefinition only sets the localized column title. The attribute marks the handler for
 * the Gw backend.
 */
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;
using VirtualFieldHandlerAttribute = DorvaLin.Core.Framework.Data.FieldHandler.VirtualFieldHandlerAttribute;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    // This virtual field handler automatically creates the value for the PRODUCTUSAGE_CAPTION field of an ITDPRODUSAGE object.
    [VirtualFieldHandler(Backend = LorleRix.Backend.Server.XrmBackend.Gw)]
    public class ProductUsageCaptionFieldHandler : ComputedFieldHandler<string>
    {
        /// <summary>
        /// Read inside GetValue, so the ShowSerialNumber setting is checked each time a caption is
        /// computed.
        /// </summary>
        private readonly ISession _session;

        public ProductUsageCaptionFieldHandler(ISession session)
        {
            _session = session;
        }

        public override ObjectTypeName ObjectTypeName => (ObjectTypeName)"ITDPRODUSAGE";

        public override FieldName FieldName => (FieldName)"PRODUCTUSAGE_CAPTION";

        /// <summary>
        /// Lists the two fields GetValue reads through dependentFields; any further field used in
        /// the caption belongs in this list too.
        /// </summary>
        public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields(FieldNames.ProductUsage.Product, FieldNames.ProductUsage.SerialNumber);

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            fieldDefinition.DisplayName = Strings.FieldTitleCaption;
        }

        protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            string product = dependentFields.GetValue<string>(FieldNames.ProductUsage.Product);

            // A missing product gives an empty caption even when a serial number exists.
            if (string.IsNullOrEmpty(product))
            {
                return string.Empty;
            }

            if (!_session.Settings.Ticket.ShowSerialNumber)
            {
                return product;
            }

            string serialNumber = dependentFields.GetValue<string>(FieldNames.ProductUsage.SerialNumber);
            if (!string.IsNullOrEmpty(serialNumber))
            {
                // Example: product "Pump" and serial "X1" give "Pump [X1]"; a null or empty serial
                // falls through to the plain product text.
                return product + " [" + serialNumber + "]";
            }

            return product;
        }
    }
}
