using DorvaLin.Core.DSL.Model;
using LorleRix.DomainEntity;
using LorleRix.Backend.Services.Permission;

namespace DorvaLin.Core.Framework.Data.Team
{
    /// <summary>
	/// Implementation for ITeamFilterFactory. It provides an instance of team filters or configure app team filter setup that can be
	/// applied when querying core objects.
    /// </summary>
    internal class TeamFilterFactory : ITeamFilterFactory
	{
        //## Fields
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        /// <summary>
        /// Supplies the default role used by CreateWithDefaultRole.
        /// </summary>
        private readonly IBackendPermissionHandler _backendPermissionHandler;


        //## Constructor
        public TeamFilterFactory(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IBackendPermissionHandler backendPermissionHandler) 
        {
            // Used only to decide whether a type is user sensitive, which controls whether
            // CreateAllAccessible returns a filter at all.
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _backendPermissionHandler = backendPermissionHandler;
        }


        //## Public - Implementation
        public TeamFilter CreateAllAccessible(ObjectTypeName objectTypeName) => GetIsUserSensitive(objectTypeName)
            ? TeamFilter.CreateAllAccessible(objectTypeName)
            : null;

        /// <summary>
        /// Entries are passed through as given, with no check that the type is user sensitive and
        /// no default role attached.
        /// </summary>
        public TeamFilter Create(ObjectTypeName objectTypeName, System.Collections.Generic.IEnumerable<TeamFilterEntry> teamFilterEntries) 
            => TeamFilter.CreateWithEntries(objectTypeName, teamFilterEntries);

        /// <summary>
        /// Same as Create, but the role for the filter comes from the permission handler's default
        /// role for this object type.
        /// </summary>
        public TeamFilter CreateWithDefaultRole(ObjectTypeName objectTypeName, System.Collections.Generic.IEnumerable<TeamFilterEntry> teamFilterEntries) 
            => TeamFilter.CreateWithEntries(objectTypeName, teamFilterEntries, _backendPermissionHandler.GetDefaultRole(objectTypeName));


        //## Private - Helper
        private bool GetIsUserSensitive(ObjectTypeName objectTypeName) =>
            _objectTypeDefinitionRepository.TryGetObjectTypeDefinition(objectTypeName, out var typeDefinition) 
            && typeDefinition.IsUserSensitive;
    }


    /// <summary>
    /// Implementation for ITeamFilterEvaluator for a user sensitive filter.
    /// </summary>
    internal class UserSensitiveTeamFilterEvaluator : DorvaLin.Core.Storage.Common.Filtering.ITeamFilterEvaluator
    {
        //## Fields
        private readonly System.Collections.Generic.HashSet<GUID> _permissionOwnerGuids;
        /// <summary>
        /// The role is held together with the owner set, so the evaluator works on both.
        /// </summary>
        private readonly PermissionRole _role;


        //## Constructor
        public UserSensitiveTeamFilterEvaluator(System.Collections.Generic.HashSet<GUID> permissionOwnerGuids, PermissionRole role)
        {
            // The set is kept as passed in, not copied, so later changes by the caller are seen
            // here.
            _permissionOwnerGuids = permissionOwnerGuids;
            _role = role;
        }

        /// <summary>
        /// A record passes when one of its permissions is held by an owner of the set and, when the
        /// filter has a role, in that role.
        /// </summary>
        public bool Evaluate(IDataObject dataObject)
        {
            foreach (var permission in dataObject.Permissions)
            {
                if (_permissionOwnerGuids.Contains(permission.RightOwnerGguid) &&
                    (_role.IsEmpty || _role.Equals(PermissionRole.CreateFromTag(permission.Role))))
                    return true;
            }
            return false;
        }
    }
}
