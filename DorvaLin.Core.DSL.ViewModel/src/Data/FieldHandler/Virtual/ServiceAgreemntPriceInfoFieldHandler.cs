/*
 * Declares three virtual field handlers, each pairing one object type and field name with a
 * delegated field name and passing its repository and formatter dependencies unchanged to the
 * shared base class. The handlers add no logic of their own, so reading and formatting the
 * delegated value is left to the base.
 */
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Formatting;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    /// <summary>
    /// The attribute marks the class as a virtual field handler, with its Backend property set to
    /// default(XrmBackend).
    /// </summary>
    [VirtualFieldHandler(Backend = default(XrmBackend))]
    public class ProductUsagePriceInfoFieldHandler : ServiceAgreementPriceInfoFieldHandlerBase
    {
        public override ObjectTypeName ObjectTypeName => (ObjectTypeName)"ITDPRODUSAGE";

        public override FieldName FieldName => (FieldName)"CO_PRODUCTPRICE";

        /// <summary>
        /// The virtual field CO_PRODUCTPRICE pairs with PRODUCTPRICE, the same name without the CO_
        /// prefix, and the other two handlers follow the same pattern.
        /// </summary>
        public override FieldName DelegatedFieldName => (FieldName)"PRODUCTPRICE";

        /// <summary>
        /// Both dependencies go straight to the base constructor, and the subclass keeps no state
        /// of its own.
        /// </summary>
        public ProductUsagePriceInfoFieldHandler(IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IValueFormatterService valueFormatterService)
            : base(objectTypeDefinitionRepository, valueFormatterService)
        {
        }
    }

    [VirtualFieldHandler(Backend = default(XrmBackend))]
    public class ServiceAgreementGrossProfitPriceInfoFieldHandler : ServiceAgreementPriceInfoFieldHandlerBase
    {
        public override ObjectTypeName ObjectTypeName => (ObjectTypeName)"ITDSA";

        public override FieldName FieldName => (FieldName)"CO_SAGROSSPROFIT";

        public override FieldName DelegatedFieldName => (FieldName)"SAGROSSPROFIT";

        public ServiceAgreementGrossProfitPriceInfoFieldHandler(IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IValueFormatterService valueFormatterService)
            : base(objectTypeDefinitionRepository, valueFormatterService)
        {
        }
    }

    [VirtualFieldHandler(Backend = default(XrmBackend))]
    public class ServiceAgreementMaintenanceAmountPriceInfoFieldHandler : ServiceAgreementPriceInfoFieldHandlerBase
    {
        /// <summary>
        /// Shares ITDSA with the gross profit handler above, and the two differ only in their field
        /// and delegated field names.
        /// </summary>
        public override ObjectTypeName ObjectTypeName => (ObjectTypeName)"ITDSA";

        public override FieldName FieldName => (FieldName)"CO_MAINTENANCEAMOUNT";

        public override FieldName DelegatedFieldName => (FieldName)"MAINTENANCEAMOUNT";

        public ServiceAgreementMaintenanceAmountPriceInfoFieldHandler(IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IValueFormatterService valueFormatterService)
            : base(objectTypeDefinitionRepository, valueFormatterService)
        {
        }
    }
}
