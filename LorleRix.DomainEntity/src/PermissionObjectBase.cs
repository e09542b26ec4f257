using System.Collections.Generic;
using System.Linq;

namespace LorleRix.DomainEntity
{
    /// <summary>
    /// A user, group or resource that permissions can be given to.
    /// </summary>
    public abstract class PermissionObjectBase : IPermissionObject
    {
        private readonly HashSet<ObjectTypeName> _objectTypePermissions = new HashSet<ObjectTypeName>();

        public string Description { get; set; }

        public string DisplayName { get; set; }

        public string EmailAddress { get; set; }

        public string Subtype { get; set; }

        public abstract UserType UserType { get; }

        public GUID GGUID { get; set; }

        public int Oid { get; set; }

        public string DomainName { get; set; }

        public string Client { get; set; }

        public bool Enabled { get; set; } = true;

        public List<GUID> DirectSuperGroups { get; } = new List<GUID>();

        /// <summary>
        /// The object types for which the owner holds the granted foreign edit permission.
        /// </summary>
        public IEnumerable<ObjectTypeName> ObjectTypePermissions => _objectTypePermissions;

        public bool HasRightForObjectType(ObjectTypeName objectTypeName)
        {
            return _objectTypePermissions.Contains(objectTypeName);
        }

        /// <summary>
        /// True when the owner holds the right for at least one of the types.
        /// </summary>
        public bool HasRightForObjectType(IEnumerable<ObjectTypeName> objectTypeNames)
        {
            return objectTypeNames.Any(HasRightForObjectType);
        }

        public void AddRightForObjectType(ObjectTypeName objectTypeName)
        {
            _objectTypePermissions.Add(objectTypeName);
        }

        public void AddRightForObjectType(IEnumerable<ObjectTypeName> objectTypeNames)
        {
            foreach (var objectTypeName in objectTypeNames)
            {
                AddRightForObjectType(objectTypeName);
            }
        }
    }
}
