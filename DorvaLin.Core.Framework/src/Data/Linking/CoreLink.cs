/*
 * Abstract base for a link to a single target, identified by the target object type, the target
 * GUID and the link definition. Subclasses supply how the target object is fetched and compared.
 * Two links are equal when they share the same definition instance and have equal target type and
 * GUID. The hash code combines the same three values, so it stays consistent with equality.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Linking
{
    internal abstract class CoreLink : ICoreLink, IEquatable<ICoreLink>
    {
        public ObjectType TargetObjectType { get; }
        public GUID TargetGuid { get; }
        public ICoreLinkDefinition Definition { get; }

        internal CoreLink(ObjectType targetObjectType, GUID targetGuid, ICoreLinkDefinition linkDefinition)
        {
            TargetObjectType = targetObjectType;
            TargetGuid = targetGuid;
            Definition = linkDefinition;
        }

        public abstract Task<ICoreDataObject> GetTargetCoreDataObjectAsync();
        public abstract bool TargetEquals(ICoreDataObject coreDataObject);

        public bool Equals(ICoreLink other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The definition is compared by reference. Two distinct definition objects with
            // identical content therefore make the links unequal.
            return ReferenceEquals(Definition, other.Definition)
                && Equals(TargetObjectType, other.TargetObjectType)
                && Equals(TargetGuid, other.TargetGuid);
        }

        public override bool Equals(object obj)
        {
            // Any ICoreLink implementation can compare equal here, not only CoreLink subclasses.
            var other = obj as ICoreLink;
            if (other == null)
            {
                return false;
            }
            return Equals(other);
        }

        public override int GetHashCode()
        {
            // The unchecked block lets the repeated multiply by 397 wrap on overflow instead of
            // throwing in a checked build.
            unchecked
            {
                var hashCode = (Definition != null ? Definition.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (TargetObjectType != null ? TargetObjectType.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (TargetGuid != null ? TargetGuid.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
