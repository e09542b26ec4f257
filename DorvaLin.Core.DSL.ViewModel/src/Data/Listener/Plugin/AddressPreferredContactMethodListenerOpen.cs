/*
 * Runs the same contact method sync for ADDRESS objects on the Open backend, during editing only,
 * with the Open field names.
 */
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListener("ADDRESS", Backend = XrmBackend.Open, EditingOnly = true)]
    public class AddressPreferredContactMethodListenerOpen : AddressPreferredContactMethodListenerBase
    {
        protected override FieldName AllowedContactMethodFieldName => "ACTIVITY_TYPE_ALLOWED";
        protected override FieldName PreferredContactMethodFieldName => "ACTIVITY_TYPE_PREFERRED";
    }
}
