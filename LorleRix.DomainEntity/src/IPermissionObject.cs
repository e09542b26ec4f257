/*
 * Contract for a principal whose kind is given by UserType. It covers identity (GGUID, Oid, names,
 * email, domain and client), an enabled flag, direct super groups, and the object types it has
 * rights for. These rights can be checked or added one type at a time or several at once.
 */
namespace LorleRix.DomainEntity
{
    using System.Collections.Generic;

    public interface IPermissionObject
    {
        string Description { get; set; }

        string DisplayName { get; set; }

        string EmailAddress { get; set; }

        string Subtype { get; set; }

        UserType UserType { get; }

        GUID GGUID { get; set; }

        int Oid { get; set; }

        string DomainName { get; set; }

        string Client { get; set; }

        bool Enabled { get; set; }

        /// <summary>
        /// Only the getter is exposed, but the List itself can still be changed by any caller.
        /// </summary>
        List<GUID> DirectSuperGroups { get; }

        bool HasRightForObjectType(ObjectTypeName objectTypeName);

        bool HasRightForObjectType(IEnumerable<ObjectTypeName> objectTypeNames);

        IEnumerable<ObjectTypeName> ObjectTypePermissions { get; }

        void AddRightForObjectType(ObjectTypeName objectTypeName);

        void AddRightForObjectType(IEnumerable<ObjectTypeName> objectTypeNames);
    }
}
