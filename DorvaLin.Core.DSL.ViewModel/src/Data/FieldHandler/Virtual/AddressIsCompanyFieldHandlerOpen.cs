/*
 * Computes the ADDRESS field ISCOMPANY for the Open backend by copying the boolean ISORGANISATION
 * value; ISORGANISATION is the one field listed in Dependencies, matching the only field GetValue
 * reads.
 */
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;
using LorleRix.Backend.Interface.Server;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler(Backend = LorleRix.Backend.Server.XrmBackend.Open)]
    public class AddressIsCompanyFieldHandlerOpen : ComputedFieldHandler<bool>
    {
        public override ObjectTypeName ObjectTypeName => (ObjectTypeName) "ADDRESS";
        public override FieldName FieldName => (FieldName) "ISCOMPANY";

        public override DependentDataReferences Dependencies =>
            DependentDataReferences.WithFields(new[] {(FieldName) "ISORGANISATION"});

        protected override bool GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            return dependentFields.GetValue<bool>((FieldName) "ISORGANISATION");
        }
    }
}
