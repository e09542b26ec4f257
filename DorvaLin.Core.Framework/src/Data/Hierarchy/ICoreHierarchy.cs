using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.Hierarchy.Definition;
using DorvaLin.Core.Framework.Data.Linking;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Hierarchy {
    /// <summary>
    /// <para>
    /// Provides access to the hierarchical parents of the <see cref="CoreDataObject"/>.
    /// This makes it possible to handler both field-based
    /// and link-based hierarchical parents.
    /// </para>
    /// <para>
    /// Correctness notes: hierarchical parents must always be unique:
    /// In a specific hierarchy definition ID, a <see cref="CoreDataObject"/> can have at most one parent
    /// for each unique <see cref="CoreDataObject.CoreMassDataDescription"/> and <see cref="CoreDataObject.Guid"/>.
    /// For example, a task could belong to more than one project if those projects have different system guids
    /// (which they will generally always have, unless the user resolves duplicates);
    /// in contrast, the same task cannot be part of the same project twice, because those projects
    /// will have identical guids. In the same way, a task could have two child tasks: one might be task A,
    /// both of which a primary link to project A and the other might be task B with a primary link to project B.
    /// Conversely, the same task will not appear more than once in a tasklist if the same task is linked
    /// twice to the tasklist.
    /// </para>
    /// </summary>
    public interface ICoreHierarchy {
        /// <summary>
        /// Which parent kinds this hierarchy allows.
        /// </summary>
        ICoreHierarchyDefinition Definition { get; }

        Task<ICoreHierarchicalParents> GetParentsAsync();
        /// <summary>
        /// Replaces the parents with the given snapshot; the overload below applies buffered
        /// changes from a mutable view.
        /// </summary>
        Task SetParentsAsync( ICoreHierarchicalParents parents );
        Task SetParentsAsync( ICoreMutableHierarchicalParents mutableParents );
        /// <summary>
        /// Builds the query to find a given parent under one parent definition.
        /// </summary>
        LinkQueryDescription GetParentLinkQueryDescription( ICoreHierarchicalParentDefinition definitionToSearch, ICoreHierarchicalParent parent );

        /// <summary>
        /// Fires after parents change; the arguments carry cached captions.
        /// </summary>
        event CoreHierarchicalParentsChangedEventHandler ParentsChanged;
    }
}
