/*
 * A permission owner identified by both an integer id and a GUID, with its type and subtype,
 * groups and members in direct and full form, names, contact details, an address GUID and an
 * enabled flag.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Permission.Owner
{
    public interface ICorePermissionOwner : IEquatable<ICorePermissionOwner>
    {
        int Id { get; }
        GUID Gguid { get; }

        CorePermissionOwnerType Type { get; }
        string SubType { get; }

        IReadOnlyCollection<ICorePermissionOwner> DirectGroups { get; }
        IReadOnlyCollection<ICorePermissionOwner> AllGroups { get; }

        IReadOnlyCollection<ICorePermissionOwner> DirectMembers { get; }
        IReadOnlyCollection<ICorePermissionOwner> AllMembers { get; }

        string DisplayName { get; }
        string Description { get; }

        string EmailAddress { get; }
        string DomainName { get; }

        GUID AddressGuid { get; }

        bool Enabled { get; }

        /// <summary>
        /// Visible only inside this assembly.
        /// </summary>
        internal bool AllOfTypeOwner { get; }

        /// <summary>
        /// The answer is given per object type, so callers must ask again for each type.
        /// </summary>
        bool GrantsRightsForObjectType(ObjectType objectType);
    }
}
