/*
 * Computes the VIEWICON field of GWREPORT objects on the Gw backend as an icon URL for the
 * object's type. It declares no dependencies because the URL is derived only from the data
 * object's own type name.
 */
using DorvaLin.Core.Framework.Common.Resources;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;
using VirtualFieldHandlerAttribute = DorvaLin.Core.Framework.Data.FieldHandler.VirtualFieldHandlerAttribute;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler(Backend = XrmBackend.Gw)]
    public class ReportIconFieldHandlerGw : ComputedFieldHandler<string>
    {
        public override ObjectTypeName ObjectTypeName => (ObjectTypeName)"GWREPORT";

        public override FieldName FieldName => (FieldName)"VIEWICON";

        public override DependentDataReferences Dependencies => DependentDataReferences.Empty;

        protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            // Uses the data object's own ObjectTypeName rather than the constant above, with null
            // as the second argument.
            return CrossIconUrls.CreateObjectTypeIconUrl(dataObject.ObjectTypeName, null);
        }
    }
}
