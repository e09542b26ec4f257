/*
 * Describes the session owner by GUID, numeric oid, address GUID, name, email, country, database
 * and admin flag, and checks modules and privileged operations by string id.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Base.Session
{
    public interface ISessionOwner
    {
        GUID Guid { get; }

        int Oid { get; }

        string DisplayName { get; }

        string EmailAddress { get; }

        string PreferredCountry { get; }

        bool Administrator { get; }

        string DatabaseName { get; }

        GUID AddressGuid { get; }

        bool IsModuleLicensed(string moduleId);

        bool IsPrivilegedOperationAvailable(string operationId);
    }
}
