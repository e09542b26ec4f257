/*
 * Runs the shared preferred/allowed contact method sync for ADDRESS objects on the Gw backend,
 * during editing only, with that backend's field names.
 */
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListener("ADDRESS", Backend = XrmBackend.Gw, EditingOnly = true)]
    public class AddressPreferredContactMethodListenerGw : AddressPreferredContactMethodListenerBase
    {
        protected override FieldName AllowedContactMethodFieldName => "GWSALESACTIVITYTYPEALLOWED";
        protected override FieldName PreferredContactMethodFieldName => "GWSALESACTIVITYTYPEPREFERRED";
    }
}
