using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Permission.Owner
{
    /// <summary>
    /// A user, group or resource of the server as a permission owner. Its groups are the owners
    /// that the resolver gives for the permission object's DirectSuperGroups (unknown GUIDs are
    /// skipped); its members are the owners added as direct members of it. Owners are equal when
    /// their GUIDs are.
    /// </summary>
    internal class CorePermissionOwner : ICorePermissionOwner
    {
        private readonly IPermissionObject _permissionObject;
        private readonly Func<GUID, ICorePermissionOwner> _getPermissionOwnerFunc;
        private readonly bool _allOfTypeOwner;
        private readonly List<ICorePermissionOwner> _directMembers = new List<ICorePermissionOwner>();

        public CorePermissionOwner(IPermissionObject permissionObject, Func<GUID, ICorePermissionOwner> getPermissionOwnerFunc, bool allOfTypeOwner = false)
        {
            _permissionObject = permissionObject;
            _getPermissionOwnerFunc = getPermissionOwnerFunc;
            _allOfTypeOwner = allOfTypeOwner;
        }

        public int Id => _permissionObject.Oid;
        public GUID Gguid => _permissionObject.GGUID;

        public CorePermissionOwnerType Type
        {
            get
            {
                switch (_permissionObject.UserType)
                {
                    case UserType.Group:
                        return CorePermissionOwnerType.Group;
                    case UserType.Resource:
                        return CorePermissionOwnerType.Resource;
                    default:
                        return CorePermissionOwnerType.User;
                }
            }
        }

        public string SubType => _permissionObject.Subtype;

        public IReadOnlyCollection<ICorePermissionOwner> DirectGroups =>
            _permissionObject.DirectSuperGroups
                .Select(groupGuid => _getPermissionOwnerFunc?.Invoke(groupGuid))
                .Where(group => group != null)
                .ToList();

        public IReadOnlyCollection<ICorePermissionOwner> AllGroups => CollectTransitive(owner => owner.DirectGroups);

        public IReadOnlyCollection<ICorePermissionOwner> DirectMembers => _directMembers.ToList();

        public IReadOnlyCollection<ICorePermissionOwner> AllMembers => CollectTransitive(owner => owner.DirectMembers);

        public string DisplayName => _permissionObject.DisplayName;
        public string Description => _permissionObject.Description;
        public string EmailAddress => _permissionObject.EmailAddress;
        public string DomainName => _permissionObject.DomainName;

        /// <summary>
        /// Only users have an address record; groups and resources give null.
        /// </summary>
        public GUID AddressGuid => (_permissionObject as UserObject)?.GGUIDOfAddressRecord;

        public bool Enabled => _permissionObject.Enabled;

        bool ICorePermissionOwner.AllOfTypeOwner => _allOfTypeOwner;

        public bool GrantsRightsForObjectType(ObjectType objectType)
        {
            return objectType != null && _permissionObject.HasRightForObjectType(objectType.Name);
        }

        /// <summary>
        /// Makes the given owner a direct member of this one (its group).
        /// </summary>
        internal void AddDirectMember(ICorePermissionOwner member)
        {
            if (member != null && !_directMembers.Contains(member))
                _directMembers.Add(member);
        }

        /// <summary>
        /// Follows the relation breadth first; an owner reached twice (nesting cycles included)
        /// is listed once, and this owner itself is never listed.
        /// </summary>
        private IReadOnlyCollection<ICorePermissionOwner> CollectTransitive(Func<ICorePermissionOwner, IEnumerable<ICorePermissionOwner>> next)
        {
            var result = new List<ICorePermissionOwner>();
            var seen = new HashSet<ICorePermissionOwner> { this };
            var queue = new Queue<ICorePermissionOwner>(next(this));
            while (queue.Count > 0)
            {
                var owner = queue.Dequeue();
                if (!seen.Add(owner))
                    continue;
                result.Add(owner);
                foreach (var nextOwner in next(owner))
                    queue.Enqueue(nextOwner);
            }
            return result;
        }

        public bool Equals(ICorePermissionOwner other)
        {
            return other != null && Equals(Gguid, other.Gguid);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ICorePermissionOwner);
        }

        public override int GetHashCode()
        {
            return Gguid?.GetHashCode() ?? 0;
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
