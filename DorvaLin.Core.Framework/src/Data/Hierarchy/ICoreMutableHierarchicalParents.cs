using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.Backend.Services.Linking;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Hierarchy {
    /// <summary>
    /// Mutable version of <see cref="CoreHierarchicalParents"/>.
    /// This class makes it possible to change the hierarchical parents
    /// and see the changes in one single view towards the
    /// currently available hierarchical parents.
    /// </summary>
    /// <remarks>
    /// This is an insulating level so we can always return
    /// the entire set of hierarchical parents in snapshot form.
    /// When changes are made, they are buffered.
    /// They do not actually get committed until
    /// <see cref="ICoreHierarchy.SetParentsAsync(ICoreMutableHierarchicalParents)" /> is called.
    /// </remarks>
    public interface ICoreMutableHierarchicalParents : IReadOnlyList<ICoreHierarchicalParent> {
        /// <remarks>
        ///     For this method to succeed, the <param name="parentObjectType"/> needs to match the parent link's intended parent.
        ///     There are no limitations when using the field-based hierarchical parent definition - other than the fact that
        ///     both the child object type and the parent object type need to match the target hierarchy.
        /// </remarks>
        /// <exception cref="CoreChildHasNotEditableHierarchyParentsException">
        /// Thrown when the change would not be applyable. This is always considered a programming error.
        /// </exception>
        Task ChangeParentAsync( ObjectType parentObjectType, GUID parentGuid, ParentSummary parentSummary = null );

        /// <remarks>
        ///     Unlike the <see cref="ChangeParentAsync(ObjectType, GUID, ParentSummary)"/> variant, this method only allows one parent per <see cref="ObjectType"/>.
        ///     Any existing hierarchical parent which has the same <see cref="ObjectType"/> as the passed <paramref name="coreDataObject."/> parameter will be removed.
        /// </remarks>
        /// <exception cref="CoreChildHasNotEditableHierarchyParentsException">
        /// Thrown when the change would not be applyable. This is always considered a programming error.
        /// </exception>
        Task ChangeParentAsync( ICoreDataObject coreDataObject );

        /// <remarks>
        /// At least one hierarchy parents needs to be left after the removal.
        /// </remarks>
        void RemoveParent( ICoreHierarchicalParent parentToRemove );

        /// <summary>
        /// Returns a snapshot that reflects the buffered changes.
        /// </summary>
        ICoreHierarchicalParents AsReadOnly();
    }
}
