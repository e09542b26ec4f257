/*
 * Keeps the owners as one immutable snapshot, an Owners object swapped into a volatile field, so
 * readers see either the empty snapshot or a complete one and never a half-built list.
 * CreateOwners builds that snapshot in two passes. First, each permission object becomes an owner
 * whose group lookup resolves GUIDs through a dictionary that the same loop fills. Then each owner
 * registers itself as a member of every group it resolves to. Every lookup reads whichever
 * snapshot the field holds when it is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.Backend.Services.Permission;
using LorleRix.DomainEntity;
using IMetadataPermissionOwnerRepository = DorvaLin.Core.Framework.Metadata.PermissionOwner.IPermissionOwnerRepository;

namespace DorvaLin.Core.Framework.Data.Permission.Owner
{
    /// <summary>
    /// The server's users, groups and resources as permission owners. InitializeAsync loads the
    /// three lists through the permission owner repository and builds the owners once per session
    /// start; until then every Get gives an empty collection. A group's members are the owners that
    /// name it among their direct super groups. Of the owner ids the backend names as all-of-type
    /// candidates for the user types of an owner type, the first one the lists hold is that type's
    /// all-of-type owner (for example the all-users group for users).
    /// </summary>
    internal class CorePermissionOwnerRepository : ICorePermissionOwnerRepository
    {
        private readonly IMetadataPermissionOwnerRepository _permissionOwnerRepository;
        private readonly IBackendPermissionHandler _backendPermissionHandler;
        private readonly IFeatureSet _featureSet;

        /// <summary>
        /// Starts as the shared empty snapshot, so GetAllOfTypeOwner returns null before
        /// InitializeAsync has run. Volatile makes the reference written at the end of
        /// InitializeAsync visible to other threads.
        /// </summary>
        private volatile Owners _owners = Owners.Empty;

        public CorePermissionOwnerRepository(IMetadataPermissionOwnerRepository permissionOwnerRepository, IBackendPermissionHandler backendPermissionHandler,
            IFeatureSet featureSet)
        {
            _permissionOwnerRepository = permissionOwnerRepository;
            _backendPermissionHandler = backendPermissionHandler;
            _featureSet = featureSet;
        }

        public async Task InitializeAsync()
        {
            // Users come first, then groups, then resources. This order decides which owner wins
            // when two objects share a GGUID, because the later one overwrites the dictionary
            // entry.
            var permissionObjects = new List<IPermissionObject>();
            permissionObjects.AddRange((await _permissionOwnerRepository.GetAllUsers()).Cast<IPermissionObject>());
            permissionObjects.AddRange((await _permissionOwnerRepository.GetAllGroups()).Cast<IPermissionObject>());
            permissionObjects.AddRange((await _permissionOwnerRepository.GetAllResources()).Cast<IPermissionObject>());

            // The field is assigned only after the whole snapshot is built. A load that throws
            // leaves the previous snapshot in place.
            _owners = CreateOwners(permissionObjects);
        }

        private Owners CreateOwners(IReadOnlyCollection<IPermissionObject> permissionObjects)
        {
            // Maps each owner type to at most one owner id. A type with no candidate present in
            // the lists gets no entry.
            var allOfTypeOwnerIds = new Dictionary<CorePermissionOwnerType, int>();
            foreach (CorePermissionOwnerType type in Enum.GetValues(typeof(CorePermissionOwnerType)))
            {
                // The candidates of all user types that map to this owner type are chained in
                // UserType enum order. A null candidate list from the backend counts as empty.
                var candidates = GetUserTypes(type).SelectMany(userType => _backendPermissionHandler.GetAllOfTypeOwnerIdCandidates(userType) ?? Enumerable.Empty<int>());
                foreach (var candidate in candidates)
                {
                    // A candidate counts only if a loaded object has that Oid. For example, with
                    // candidates 5 and 9 and only 9 loaded, the result is 9.
                    if (permissionObjects.Any(permissionObject => permissionObject.Oid == candidate))
                    {
                        allOfTypeOwnerIds[type] = candidate;
                        break;
                    }
                }
            }

            var byGuid = new Dictionary<GUID, CorePermissionOwner>();
            var owners = new List<CorePermissionOwner>();
            foreach (var permissionObject in permissionObjects)
            {
                // An object is marked when its Oid is the all-of-type id of any owner type, not
                // only of its own type.
                var allOfTypeOwner = allOfTypeOwnerIds.Values.Contains(permissionObject.Oid);
                // The closure reads byGuid when DirectGroups is queried, not now, so groups
                // created later in this loop still resolve. A GUID with no owner yields null,
                // which DirectGroups drops.
                var owner = CreateOwner(permissionObject, guid => byGuid.TryGetValue(guid, out var found) ? found : null, allOfTypeOwner);
                owners.Add(owner);
                // An object without a GGUID still gets an owner, but no other owner can resolve it
                // as a group.
                if (permissionObject.GGUID != null)
                    byGuid[permissionObject.GGUID] = owner;
            }

            // This second pass runs only after byGuid is complete, so every super-group GUID can
            // resolve. AddDirectMember compares by GGUID, so a group listed twice gains the member
            // once.
            foreach (var owner in owners)
            {
                foreach (var group in owner.DirectGroups.OfType<CorePermissionOwner>())
                    group.AddDirectMember(owner);
            }

            return new Owners(owners, allOfTypeOwnerIds);
        }

        private static CorePermissionOwner CreateOwner(IPermissionObject permissionObject, Func<GUID, ICorePermissionOwner> getPermissionOwnerFunc, bool allOfTypeOwner)
        {
            // Users, groups and resources get the generic wrapper for their concrete type. Any
            // other permission object falls back to the plain owner.
            switch (permissionObject)
            {
                case UserObject user:
                    return new CorePermissionOwner<UserObject>(user, getPermissionOwnerFunc, allOfTypeOwner);
                case GroupObject group:
                    return new CorePermissionOwner<GroupObject>(group, getPermissionOwnerFunc, allOfTypeOwner);
                case ResourceObject resource:
                    return new CorePermissionOwner<ResourceObject>(resource, getPermissionOwnerFunc, allOfTypeOwner);
                default:
                    return new CorePermissionOwner(permissionObject, getPermissionOwnerFunc, allOfTypeOwner);
            }
        }

        /// <summary>
        /// The owner type that CorePermissionOwner gives for a permission object's user type.
        /// </summary>
        private static CorePermissionOwnerType ToCoreType(UserType userType)
        {
            switch (userType)
            {
                case UserType.Group:
                    return CorePermissionOwnerType.Group;
                case UserType.Resource:
                    return CorePermissionOwnerType.Resource;
                default:
                    return CorePermissionOwnerType.User;
            }
        }

        /// <summary>
        /// Inverts ToCoreType. User types that no case names fall to User, so all of them feed the
        /// User candidates.
        /// </summary>
        private static IEnumerable<UserType> GetUserTypes(CorePermissionOwnerType type)
        {
            return Enum.GetValues(typeof(UserType)).Cast<UserType>().Where(userType => ToCoreType(userType) == type);
        }

        /// <summary>
        /// Without types, owners of every type.
        /// </summary>
        public ICorePermissionOwnerCollection GetAll(params CorePermissionOwnerType[] permissionOwnerTypes)
        {
            return new CorePermissionOwnerCollection(_owners.OfTypes(permissionOwnerTypes));
        }

        /// <summary>
        /// As the permission owner repository does: without an object type, or when the server
        /// gives no rights per object type, every owner of the types counts as accessible.
        /// </summary>
        public ICorePermissionOwnerCollection GetAccessible(ObjectType objectType, params CorePermissionOwnerType[] permissionOwnerTypes)
        {
            var owners = _owners.OfTypes(permissionOwnerTypes);
            if (objectType == null || !_featureSet.PermissionOwnersByObjectTypeFeature.IsAvailable)
                return new CorePermissionOwnerCollection(owners);

            // Builds a new filtered list on each call. Each owner answers through its permission
            // object's rights per object type.
            return new CorePermissionOwnerCollection(owners.Where(owner => owner.GrantsRightsForObjectType(objectType)).ToList());
        }

        ICorePermissionOwner ICorePermissionOwnerRepository.GetAllOfTypeOwner(CorePermissionOwnerType permissionOwnerType)
        {
            // The field is read once, so the id and the owner list come from the same snapshot
            // even if InitializeAsync replaces it in the meantime.
            var owners = _owners;
            if (!owners.AllOfTypeOwnerIds.TryGetValue(permissionOwnerType, out var ownerId))
                return null;

            // If several loaded objects share the id, the first in load order is returned.
            return owners.All.FirstOrDefault(owner => owner.Id == ownerId);
        }

        private sealed class Owners
        {
            public static readonly Owners Empty = new Owners(new List<CorePermissionOwner>(), new Dictionary<CorePermissionOwnerType, int>());

            public IReadOnlyList<ICorePermissionOwner> All { get; }
            public IReadOnlyDictionary<CorePermissionOwnerType, int> AllOfTypeOwnerIds { get; }

            public Owners(IReadOnlyList<ICorePermissionOwner> all, IReadOnlyDictionary<CorePermissionOwnerType, int> allOfTypeOwnerIds)
            {
                All = all;
                AllOfTypeOwnerIds = allOfTypeOwnerIds;
            }

            public IReadOnlyList<ICorePermissionOwner> OfTypes(CorePermissionOwnerType[] types)
            {
                // Null or no types return the snapshot's own list instead of building a new one.
                if (types == null || types.Length == 0)
                    return All;

                return All.Where(owner => types.Contains(owner.Type)).ToList();
            }
        }
    }
}
