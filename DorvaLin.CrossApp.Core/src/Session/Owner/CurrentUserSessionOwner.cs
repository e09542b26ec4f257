/*
 * Exposes a current-user object as a session owner. Every member except the database name reads
 * through to the wrapped object, while the database name is fixed at construction. Licence and
 * privilege checks are membership tests on the object's module and operation collections.
 */
using DorvaLin.Core.Base.Session;
using LorleRix.DomainEntity;

namespace DorvaLin.CrossApp.Core.Session.Owner
{
    /// <summary>
    /// The session owner as the server reports the current user, with its privileges and licences.
    /// </summary>
    internal class CurrentUserSessionOwner : ISessionOwner
    {
        private readonly CurrentUserObject _currentUser;

        public CurrentUserSessionOwner(CurrentUserObject currentUser, string databaseName)
        {
            _currentUser = currentUser;
            // The database name is not part of the current user object, so the caller supplies it.
            DatabaseName = databaseName;
        }

        public GUID Guid => _currentUser.GGUID;
        public int Oid => _currentUser.Oid;
        public string DisplayName => _currentUser.DisplayName;
        public string EmailAddress => _currentUser.EmailAddress;
        public string PreferredCountry => _currentUser.PreferredCountry;
        public bool Administrator => _currentUser.Administrator;
        public string DatabaseName { get; }
        public GUID AddressGuid => _currentUser.GGUIDOfAddressRecord;

        public bool IsModuleLicensed(string moduleId)
        {
            return _currentUser.LicensedModules.Contains(moduleId);
        }

        public bool IsPrivilegedOperationAvailable(string operationId)
        {
            return _currentUser.PrivilegedOperations.Contains(operationId);
        }
    }
}
