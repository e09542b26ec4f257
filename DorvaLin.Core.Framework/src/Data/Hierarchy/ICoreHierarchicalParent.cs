using System;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.Hierarchy.Definition;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Hierarchy {
    /// <summary>
    /// Equality is based on the parent's identity, which keeps parents unique within a hierarchy.
    /// </summary>
    public interface ICoreHierarchicalParent : IEquatable<ICoreHierarchicalParent> {
        ICoreHierarchicalParentDefinition Definition { get; }
        ObjectType ObjectType { get; }
        GUID Guid { get; }

        /// <remarks>
        ///   This will return the description from the parent object's data (i.e., the record itself).
        ///   The hierarchy will usually also have  internalized <see cref="ICoreHierarchy.ParentsChanged"/> event args
        ///   which contains <see cref="CoreHierarchicalParentsChangedEventArgs.ChangedParentsHavingTheSameObjectType"/>
        ///   which provide a cached caption that should be preffered.
        /// </remarks>
        string Caption { get; }
        /// <remarks>
        ///   This will return the description from the parent object's data (i.e., the record itself).
        ///   The hierarchy will usually also have internalized <see cref="ICoreHierarchy.ParentsChanged"/> event args
        ///   which contains <see cref="CoreHierarchicalParentsChangedEventArgs.ChangedParentsHavingTheSameObjectType"/>
        ///   which provide a cached description that should be preffered.
        /// </remarks>
        string Description { get; }
    }
}
