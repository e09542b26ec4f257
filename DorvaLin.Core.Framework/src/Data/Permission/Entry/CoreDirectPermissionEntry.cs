/*
 * Represents one direct permission grant as an owner, a level, a role and an invited flag,
 * together with the backend permission record it came from. Equality covers the first four, so
 * equal grants match in sets and dictionaries.
 */
using System;
using DorvaLin.Core.Framework.Data.Permission.Level;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Data.Permission.Role;

namespace DorvaLin.Core.Framework.Data.Permission.Entry
{
    internal class CoreDirectPermissionEntry : ICoreDirectPermissionEntry, IEquatable<ICoreDirectPermissionEntry>
    {
        /// <summary>
        /// Exposed only through the explicit interface property and ignored by equality and
        /// hashing, so entries from different backend records can still compare equal.
        /// </summary>
        private readonly LorleRix.DomainEntity.Permission _backendEntry;

        public ICorePermissionOwner Owner { get; }

        public ICoreDirectPermissionLevel Level { get; }

        public ICorePermissionRole Role { get; }

        LorleRix.DomainEntity.Permission ICoreDirectPermissionEntry.BackendEntry => _backendEntry;

        public bool Invited { get; }

        public CoreDirectPermissionEntry(ICorePermissionOwner owner, ICoreDirectPermissionLevel level, 
            ICorePermissionRole role, LorleRix.DomainEntity.Permission backendEntry, bool invited)
        {
            Owner = owner;
            Level = level;
            Role = role;
            _backendEntry = backendEntry;
            Invited = invited;
        }
        
        public override bool Equals(object obj)
        {
            return Equals(obj as ICoreDirectPermissionEntry);
        }

        /// <summary>
        /// Any ICoreDirectPermissionEntry implementation can match, because only its four public
        /// members are read; Owner, Level and Role each decide equality through their own Equals.
        /// </summary>
        public bool Equals(ICoreDirectPermissionEntry other)
        {
            return ((other != null)
                    && Owner.Equals(other.Owner)
                    && Level.Equals(other.Level)
                    && Role.Equals(other.Role)
                    && Invited.Equals(other.Invited));
        }
        
        public override int GetHashCode()
        {
            unchecked
            {
                // Invited is left out of the hash, so entries that differ only in that flag share
                // a hash code; a null member contributes 0.
                var hashCode = (Owner != null ? Owner.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (Level != null ? Level.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (Role != null ? Role.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
