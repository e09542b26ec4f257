using System;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.Hierarchy.Definition;
using LorleRix.DomainEntity;

// ReSharper disable once CheckNamespace
namespace DorvaLin.Core.Framework.Data.Hierarchy
{
    /// <summary>
    /// Internal implementation of the central data object hierarchical parent.
    /// </summary>
    internal class CoreHierarchicalParent : ICoreHierarchicalParent, IEquatable<ICoreHierarchicalParent>
    {
        /// <inheritdoc />
        public ICoreHierarchicalParentDefinition Definition { get; }

        /// <inheritdoc />
        public ObjectType ObjectType => Definition.ObjectType;

        /// <inheritdoc />
        public GUID Guid { get; }

        /// <inheritdoc />
        public string Caption { get; }

        /// <inheritdoc />
        public string Description { get; }

        /// <summary>
        /// Constructor to be instantiated with all passed properties; a null caption or description becomes empty.
        /// </summary>
        public CoreHierarchicalParent(ICoreHierarchicalParentDefinition definition, GUID guid, string caption, string description)
        {
            Definition = definition;
            Guid = guid;
            // A null caption or description is stored as an empty string, so readers never get
            // null from these properties.
            Caption = caption ?? string.Empty;
            Description = description ?? string.Empty;
        }

        /// <inheritdoc />
        public bool Equals(ICoreHierarchicalParent otherParent)
        {
            if (otherParent == null)
            {
                return false;
            }
            if (ReferenceEquals(this, otherParent))
            {
                return true;
            }
            // Equality uses only the definition, compared by reference, and the GUID. Two parents
            // that differ only in caption or description are therefore equal.
            return Definition == otherParent.Definition && Guid == otherParent.Guid;
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            // Any object that is not an ICoreHierarchicalParent, including null, turns into null
            // here and compares as not equal.
            return Equals(obj as ICoreHierarchicalParent);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            unchecked
            {
                // The hash uses the same two fields as Equals, so equal parents hash alike. The
                // unchecked block lets the multiply by 397 wrap around instead of throwing on
                // overflow.
                return ((Definition != null ? Definition.GetHashCode() : 0) * 397) ^ (Guid != null ? Guid.GetHashCode() : 0);
            }
        }
    }
}
