/*
 * Sets up a newly created data object's hierarchy parents and links from its initialization
 * parameters. Ancestor handling runs first, then explicitly given parents, then explicitly given
 * links. For the direct ancestor, the code tries a reversed explicit link definition first, then
 * the implicit hierarchy, then copying the ancestor's parents, then special links, and finally a
 * general link as a fallback. A parent is only ever written into a hierarchy that has no parents
 * yet, and invalid hierarchy changes are caught and ignored, so earlier steps take precedence over
 * later ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.ViewModel.Data.Hierarchy;
using DorvaLin.Core.DSL.ViewModel.Data.Linking;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Hierarchy;
using DorvaLin.Core.Framework.Data.Hierarchy.Definition;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Data.Linking;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.Default
{
    public class LinkingInitializer : IDataObjectInitializer
    {
        /// <summary>
        /// Supplies the implicit special link definition for a given new object and ancestor object
        /// type; a null definition means no special link.
        /// </summary>
        private readonly ISpecialLinkDefinitionProvider _specialLinkDefinitionProvider;
        /// <summary>
        /// Supplies the id of the implicit hierarchy used for ancestor-derived parents.
        /// </summary>
        private readonly ISpecialHierarchyProvider _specialHierarchyProvider;

        public LinkingInitializer(ISpecialLinkDefinitionProvider specialLinkDefinitionProvider, ISpecialHierarchyProvider specialHierarchyProvider)
        {
            _specialLinkDefinitionProvider = specialLinkDefinitionProvider;
            _specialHierarchyProvider = specialHierarchyProvider;
        }

        /// <summary>
        /// Because a parent is set only in a hierarchy that is still empty, a parent placed there
        /// by the ancestor step makes the same hierarchy's entry in Parents have no effect.
        /// </summary>
        public async Task InitializeDataObjectAsync(ICoreDataObject coreDataObject, IDataObjectInitializationParameters initializationParameters)
        {
            // A null AncestorDataObjects yields a null bool?, which GetValueOrDefault turns into
            // false, so the ancestor step is skipped.
            if ((initializationParameters.AncestorDataObjects?.HasAncestors).GetValueOrDefault())
                await SetAncestorLinksAsync(coreDataObject, initializationParameters.AncestorDataObjects, initializationParameters.LinkDefinitionFromDirectAncestor);

            if (initializationParameters.Parents != null)
                await SetSpecifiedParentsAsync(coreDataObject, initializationParameters.Parents);

            if (initializationParameters.Links != null)
                await SetInitialLinksAsync(coreDataObject, initializationParameters.Links);
        }

        /// <summary>
        /// Gathers the special links made during ancestor handling; the caller reads only the flag,
        /// to decide whether the general link is still needed.
        /// </summary>
        private class SpecialLinkCollection
        {
            public bool HasSpecialLinkToDirectAncestor { get; set; }

            public IList<ICoreLink> Links { get; } = new List<ICoreLink>();
        }

        private async Task SetAncestorLinksAsync(ICoreDataObject newCoreDataObject, IAncestorCoreDataObjectCollection ancestorCoreDataObjectCollection, ICoreLinkDefinition linkDefinitionFromDirectAncestor)
        {
            var ancestorCoreDataObject = ancestorCoreDataObjectCollection.DirectAncestor;

            // These three flags record what the explicit-link step achieved, so the later steps
            // avoid a second parent or link to the same ancestor.
            var alreadyLinkedToAncestor = false;
            var alreadyParentOfAncestor = false;
            var useAsParent = false;

            // Succeeds only when a link definition from the ancestor was given and the new object
            // can reverse it.
            if (TryGetSpecifiedLinkToDirectAncestor(newCoreDataObject, linkDefinitionFromDirectAncestor, out var linkDefinition))
            {
                // A hierarchy of the new object that matches the ancestor's type and this link
                // definition lets the ancestor become a parent there instead of a plain linked
                // object.
                if (newCoreDataObject.Hierarchies.TryGetHierarchy(ancestorCoreDataObject.ObjectType, linkDefinition, out var parentHierarchy))
                {
                    // set ancestor as parent in hierarchy with link
                    await SetParentAsync(parentHierarchy, ancestorCoreDataObject);
                    alreadyParentOfAncestor = true;
                }
                else
                {
                    // link ancestor
                    await AddLinkAsync(newCoreDataObject, ancestorCoreDataObject, linkDefinition);
                    alreadyLinkedToAncestor = true;
                    // True only for an attributed definition other than the general one; in that
                    // case the implicit-hierarchy parent step below is skipped and parents are
                    // copied from the ancestors instead.
                    useAsParent = linkDefinition is ICoreAttributedLinkDefinition &&
                                  linkDefinition != newCoreDataObject.Links.GeneralLinkDefinition;
                }
            }

            var implicitHierarchyId = _specialHierarchyProvider.ImplicitHierarchyId;

            if (!alreadyParentOfAncestor)
            {
                // This else branch also runs when the implicit hierarchy is missing or doesn't
                // allow the ancestor's type; the copy step then returns early if that hierarchy is
                // missing.
                if (!useAsParent && CanSetAncestorAsParent(newCoreDataObject, ancestorCoreDataObject, implicitHierarchyId))
                {
                    // set ancestor as parent
                    await SetParentAsync(newCoreDataObject, implicitHierarchyId, ancestorCoreDataObject);
                    alreadyParentOfAncestor = true;
                }
                else
                {
                    // copy parents from ancestors
                    await CopyParentsFromAncestorsAsync(newCoreDataObject, ancestorCoreDataObjectCollection, implicitHierarchyId);
                }
            }

            // Special links are attempted in every case, whatever the earlier steps did.
            var specialLinkCollection = await SetSpecialLinksAsync(newCoreDataObject, ancestorCoreDataObjectCollection, implicitHierarchyId);

            // The general link is the last fallback, and it is not added when the direct ancestor
            // is itself still new.
            if (!alreadyLinkedToAncestor && !alreadyParentOfAncestor && !specialLinkCollection.HasSpecialLinkToDirectAncestor && !ancestorCoreDataObject.IsNew)
            {
                await SetGeneralLinkAsync(newCoreDataObject, ancestorCoreDataObject);
            }
        }

        /// <summary>
        /// True only if the new object has the implicit hierarchy and its definition lists the
        /// ancestor's object type among the allowed parent types.
        /// </summary>
        private bool CanSetAncestorAsParent(ICoreDataObject newCoreDataObject, ICoreDataObject ancestorCoreDataObject, string implicitHierarchyId)
        {
            if (!newCoreDataObject.Hierarchies.TryGetHierarchy(implicitHierarchyId, out var implicitHierarchy))
                return false;

            return implicitHierarchy.Definition.Parents.Any(parentDefinition => parentDefinition.ObjectType.Equals(ancestorCoreDataObject.ObjectType));
        }

        /// <summary>
        /// Fills an empty implicit hierarchy with the first of the direct ancestor's parents that
        /// it accepts. Because the list is reversed, the parents [A, B] are tried as B and then A.
        /// A rejected parent is skipped, and the loop stops at the first success.
        /// </summary>
        private async Task CopyParentsFromAncestorsAsync(ICoreDataObject newCoreDataObject, IAncestorCoreDataObjectCollection ancestorCoreDataObjectCollection, string implicitHierarchyId)
        {
            if (!newCoreDataObject.Hierarchies.TryGetHierarchy(implicitHierarchyId, out var implicitHierarchy))
                return;

            var currentParents = await implicitHierarchy.GetParentsAsync();
            // A hierarchy that already has parents is left untouched.
            if (currentParents.Any())
                return;

            // The mutable copy starts empty because of the check above, and it is reused across
            // loop attempts.
            var mutableHierarchicalParents = currentParents.AsMutable();

            var reversedAncestorParents = (await ancestorCoreDataObjectCollection.GetDirectAncestorParentsAsync(implicitHierarchyId)).Reverse();
            foreach (var parent in reversedAncestorParents)
            {
                try
                {
                    await mutableHierarchicalParents.ChangeParentAsync(parent.ObjectType, parent.Guid);
                    await implicitHierarchy.SetParentsAsync(mutableHierarchicalParents);
                    break;
                }
                catch (InvalidHierarchyModificationException)
                {
                }
            }
        }

        /// <summary>
        /// Adds an implicit special link to the direct ancestor and to each of the direct
        /// ancestor's parents in the implicit hierarchy. It collects the links that were added and
        /// flags whether the direct ancestor got one.
        /// </summary>
        private async Task<SpecialLinkCollection> SetSpecialLinksAsync(ICoreDataObject newCoreDataObject, IAncestorCoreDataObjectCollection ancestorCoreDataObjectCollection, string implicitHierarchyId)
        {
            var specialLinkCollection = new SpecialLinkCollection();

            var directAncestorCoreDataObject = ancestorCoreDataObjectCollection.DirectAncestor;
            var specialLinkResult = await TrySetSpecialLinkAsync(newCoreDataObject, directAncestorCoreDataObject);
            if (specialLinkResult.Item1)
            {
                specialLinkCollection.Links.Add(specialLinkResult.Item2);
                specialLinkCollection.HasSpecialLinkToDirectAncestor = true;
            }

            // The parent list is requested again here, separately from the copy step, so this runs
            // even when the new object has no implicit hierarchy.
            var parents = await ancestorCoreDataObjectCollection.GetDirectAncestorParentsAsync(implicitHierarchyId);
            foreach (var parent in parents)
            {
                specialLinkResult = await TrySetSpecialLinkAsync(newCoreDataObject, parent.ObjectType, parent.Guid);
                if (specialLinkResult.Item1)
                    specialLinkCollection.Links.Add(specialLinkResult.Item2);
            }

            return specialLinkCollection;
        }

        /// <summary>
        /// Returns (false, null) when no special definition exists for the ancestor's type;
        /// otherwise it returns the add result's success flag and link.
        /// </summary>
        private async Task<(bool, ICoreLink)> TrySetSpecialLinkAsync(ICoreDataObject newCoreDataObject, ICoreDataObject ancestorCoreDataObject)
        {
            var linkDefinition = _specialLinkDefinitionProvider.GetImplicitSpecialLinkDefinition(newCoreDataObject, ancestorCoreDataObject.ObjectType);
            if (linkDefinition != null)
            {
                var addLinkResult = await newCoreDataObject.Links.AddLinkAsync(ancestorCoreDataObject, linkDefinition);
                return (addLinkResult.Success, addLinkResult.Link);
            }

            return (false, null);
        }

        /// <summary>
        /// This is the same as the overload above, but it identifies the target by type and GUID,
        /// for parents that are not loaded as data objects.
        /// </summary>
        private async Task<(bool, ICoreLink)> TrySetSpecialLinkAsync(ICoreDataObject newCoreDataObject, Model.Data.ObjectType ancestorObjectType, GUID ancestorGuid)
        {
            var linkDefinition = _specialLinkDefinitionProvider.GetImplicitSpecialLinkDefinition(newCoreDataObject, ancestorObjectType);
            if (linkDefinition != null)
            {
                var addLinkResult = await newCoreDataObject.Links.AddLinkAsync(ancestorObjectType, ancestorGuid, linkDefinition);
                return (addLinkResult.Success, addLinkResult.Link);
            }

            return (false, null);
        }

        /// <summary>
        /// Uses the new object's own general link definition, which is the same one that is
        /// excluded when deciding useAsParent.
        /// </summary>
        private async Task SetGeneralLinkAsync(ICoreDataObject newCoreDataObject, ICoreDataObject ancestorCoreDataObject)
        {
            await AddLinkAsync(newCoreDataObject, ancestorCoreDataObject, newCoreDataObject.Links.GeneralLinkDefinition);
        }

        /// <summary>
        /// Each hierarchy id is paired with the parent returned by GetParent for it. Ids the new
        /// object has no hierarchy for are ignored by SetParentAsync.
        /// </summary>
        private async Task SetSpecifiedParentsAsync(ICoreDataObject newCoreDataObject, IDataObjectInitialParents initialParents)
        {
            foreach (var hierarchyId in initialParents.HierarchyIdsWithParents)
            {
                var parentCoreDataObject = initialParents.GetParent(hierarchyId);
                await SetParentAsync(newCoreDataObject, hierarchyId, parentCoreDataObject);
            }
        }

        private async Task SetParentAsync(ICoreDataObject newCoreDataObject, string hierarchyId, ICoreDataObject parentCoreDataObject)
        {
            // A missing hierarchy is not an error; no parent is set.
            if (!newCoreDataObject.Hierarchies.TryGetHierarchy(hierarchyId, out var hierarchy))
                return;

            await SetParentAsync(hierarchy, parentCoreDataObject);
        }

        private async Task SetParentAsync(ICoreHierarchy hierarchy, ICoreDataObject parentCoreDataObject)
        {
            // Any existing parent wins, so the first caller to reach an empty hierarchy decides
            // its parent.
            var currentParents = await hierarchy.GetParentsAsync();
            if (currentParents.Any())
                return;

            var mutableHierarchicalParents = currentParents.AsMutable();

            try
            {
                await mutableHierarchicalParents.ChangeParentAsync(parentCoreDataObject);
                await hierarchy.SetParentsAsync(mutableHierarchicalParents);
            }
            catch (InvalidHierarchyModificationException)
            {
            }
        }

        /// <summary>
        /// The out value is null whenever this returns false because no definition from the
        /// ancestor was given.
        /// </summary>
        private bool TryGetSpecifiedLinkToDirectAncestor(ICoreDataObject newCoreDataObject, ICoreLinkDefinition linkDefinitionFromDirectAncestor, out ICoreLinkDefinition linkDefinitionToDirectAncestor)
        {
            linkDefinitionToDirectAncestor = null;

            if (linkDefinitionFromDirectAncestor == null)
                return false;

            return newCoreDataObject.Links.TryReverseLinkDefinition(linkDefinitionFromDirectAncestor, out linkDefinitionToDirectAncestor);
        }

        /// <summary>
        /// Each link is stored on the new object in the reverse direction, pointing back to its
        /// source. Entries whose definition can't be reversed are skipped silently.
        /// </summary>
        private async Task SetInitialLinksAsync(ICoreDataObject newCoreDataObject, IEnumerable<IDataObjectInitialLink> initialLinks)
        {
            foreach (var initialLink in initialLinks)
            {
                if (newCoreDataObject.Links.TryReverseLinkDefinition(initialLink.LinkDefinitionFromSource, out var reverseLinkDefinition))
                    await AddLinkAsync(newCoreDataObject, initialLink.SourceCoreDataObject, reverseLinkDefinition);
            }
        }

        /// <summary>
        /// The add result is discarded here, unlike in TrySetSpecialLinkAsync, so callers can't
        /// tell whether the link was actually added.
        /// </summary>
        private async Task AddLinkAsync(ICoreDataObject newCoreDataObject, ICoreDataObject targetCoreDataObject, ICoreLinkDefinition linkDefinition)
        {
            await newCoreDataObject.Links.AddLinkAsync(targetCoreDataObject, linkDefinition);
        }
    }
}
