/*
 * Holds one entry of a primary-link parent chain: the parent's type definition, its GUID and a
 * caption. When the caption is null or empty, the type's singular display name is used instead.
 * Equality and the hash code both use the type, the GUID and the caption as resolved, so entries
 * with the same values compare equal.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Handler.PrimaryLink
{
    internal class CorePrimaryLinkParent : ICorePrimaryLinkParent
    {
        private readonly ObjectTypeDefinition _objectTypeDefinition;
        private readonly string _caption;
        #region ICorePrimaryLinkParent implementation

        public ObjectType ObjectType => _objectTypeDefinition.ObjectType;
        public GUID Guid { get; }
        public string Caption => GetCaption();
        #endregion

        public CorePrimaryLinkParent(ObjectTypeDefinition objectTypeDefinition, GUID guid, string caption)
        {
            _objectTypeDefinition = objectTypeDefinition;
            Guid = guid;
            _caption = caption;
        }

        /// <summary>
        /// Resolved on every access, so the display-name fallback always reflects the current type
        /// definition.
        /// </summary>
        private string GetCaption()
        {
            return !string.IsNullOrEmpty(_caption) ? _caption : _objectTypeDefinition.DisplayNameSingular;
        }

        #region equality

        /// <summary>
        /// Compares the resolved Caption, so an entry with no caption equals one whose caption is
        /// exactly the type's singular display name. The as-cast means objects of other types never
        /// compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as CorePrimaryLinkParent;
            return other != null &&
                EqualityComparer<ObjectType>.Default.Equals(ObjectType, other.ObjectType) &&
                EqualityComparer<GUID>.Default.Equals(Guid, other.Guid) &&
                Caption == other.Caption;
        }

        /// <summary>
        /// Combines the same three values that Equals compares, so equal entries get equal hashes.
        /// unchecked lets the multiplications wrap around instead of throwing in a checked context.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = -645108885;
                hashCode = hashCode*-1521134295 + EqualityComparer<ObjectType>.Default.GetHashCode(ObjectType);
                hashCode = hashCode*-1521134295 + EqualityComparer<GUID>.Default.GetHashCode(Guid);
                hashCode = hashCode*-1521134295 + EqualityComparer<string>.Default.GetHashCode(Caption);
                return hashCode;
            }
        }

        #endregion
    }
}
