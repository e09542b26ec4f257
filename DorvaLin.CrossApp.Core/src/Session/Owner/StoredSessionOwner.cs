using DorvaLin.Core.Base.Session;
using LorleRix.DomainEntity;

namespace DorvaLin.CrossApp.Core.Session.Owner
{
    /// <summary>
    /// The owner of a loaded session as far as it was stored: identity only. It holds no privileges
    /// or licences; those come with the current user once the session is initialized.
    /// </summary>
    internal class StoredSessionOwner : ISessionOwner
    {
        private readonly SessionOwnerParameters _parameters;

        public StoredSessionOwner(SessionOwnerParameters parameters)
        {
            _parameters = parameters;
        }

        public GUID Guid => _parameters.Guid;
        public int Oid => _parameters.Oid;
        public string DisplayName => _parameters.DisplayName;
        public string EmailAddress => null;
        public string PreferredCountry => null;
        public bool Administrator => false;
        public string DatabaseName => _parameters.DatabaseName;
        public GUID AddressGuid => null;

        public bool IsModuleLicensed(string moduleId)
        {
            return false;
        }

        public bool IsPrivilegedOperationAvailable(string operationId)
        {
            return false;
        }
    }
}
