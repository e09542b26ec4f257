/*
 * Holds one email address the editor has added, with the address GUID passed alongside it (which
 * may be null), until it is handed to the commit callback.
 */
using DorvaLin.Core.Framework.Data.Permission.Entry;
using DorvaLin.Core.Framework.Data.Permission.Invitation;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.External.Editor
{
    public class ExternalPermissionEditorAddedEmailAddress
    {
        public string EmailAddress { get; }
        public GUID AddressGuid { get; }

        public ExternalPermissionEditorAddedEmailAddress(string emailAddress, GUID addressGuid)
        {
            EmailAddress = emailAddress;
            AddressGuid = addressGuid;
        }
    }
}
