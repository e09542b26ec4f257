/*
 * Makes the target of an implicit link the parent of the edited object in the implicit hierarchy.
 * On creation, it records the object's implicit link definitions and subscribes to its link
 * changes. When a link of one of those definitions is added outside a batch, a deferred task runs.
 * The task checks that the hierarchy exists, accepts the target's object type and has no parent
 * yet, then loads the target and sets it as parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using DorvaLin.Core.DSL.ViewModel.Data.Hierarchy;
using DorvaLin.Core.DSL.ViewModel.Data.Linking;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Hierarchy;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Data.Listener;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListenerForAllObjectTypeNames(EditingOnly = true)]
    public class ImplicitLinkToPrimaryLinkParentListener : CoreDataObjectListenerBase
    {
        private readonly ISpecialLinkDefinitionProvider _specialLinkDefinitionProvider;
        private readonly ISpecialHierarchyProvider _specialHierarchyProvider;
        /// <summary>
        /// This stays null until the first implicit definition is registered; being a set, it
        /// stores a definition returned twice only once.
        /// </summary>
        private HashSet<ICoreLinkDefinition> _linkDefinitions;

        public ImplicitLinkToPrimaryLinkParentListener(ISpecialLinkDefinitionProvider specialLinkDefinitionProvider,
            ISpecialHierarchyProvider specialHierarchyProvider)
        {
            _specialLinkDefinitionProvider = specialLinkDefinitionProvider;
            _specialHierarchyProvider = specialHierarchyProvider;
        }

        public override void OnCreate(ICoreDataObject coreDataObject)
        {
            base.OnCreate(coreDataObject);

            // 'On-create' the current set of implicit links are not even touched.
            // They might not be 'armed' at all as this listener is only set for editing,
            // not for activity start.

            IEnumerable<ICoreLinkDefinition> implicitLinkDefinitions = 
                _specialLinkDefinitionProvider.GetAllImplicitSpecialLinkDefinitions(coreDataObject);

            foreach (ICoreLinkDefinition implicitLinkDefinition in implicitLinkDefinitions)
            {
                RegisterImplicitLinkDefinition(coreDataObject, implicitLinkDefinition);
            }
        }

        private void RegisterImplicitLinkDefinition(ICoreDataObject coreDataObject, ICoreLinkDefinition implicitLinkDefinition)
        {
            // The null check also ensures LinkChanged is subscribed at most once per listener; an
            // object with no implicit definitions never subscribes.
            if (_linkDefinitions == null)
            {
                _linkDefinitions = new HashSet<ICoreLinkDefinition>();
                coreDataObject.Links.LinkChanged += OnLinkChanged;
            }

            _linkDefinitions.Add(implicitLinkDefinition);
        }

        private void OnLinkChanged(ICoreDataObject coreDataObject, CoreLinkChangedEventArgs eventArgs)
        {
            // Only added links count; removals, batched changes and links of unregistered
            // definitions are ignored.
            if (!eventArgs.Batched
                && eventArgs.Change == CoreLinkChange.Added
                && _linkDefinitions != null
                && _linkDefinitions.Contains(eventArgs.Link.Definition))
            {
                ((CoreDataChangedEventArgs) eventArgs)
                    .ExecuteDeferral(() => SetLinkTargetAsParentAsync(coreDataObject, eventArgs.Link));
            }
        }

        private async Task SetLinkTargetAsParentAsync(ICoreDataObject coreDataObject, ICoreLink link)
        {
            if (!coreDataObject.Hierarchies.TryGetHierarchy(_specialHierarchyProvider.ImplicitHierarchyId, out ICoreHierarchy hierarchy)
                || hierarchy.Definition.Parents.All(parentDefinition => parentDefinition.ObjectType != link.TargetObjectType))
            {
                return;
            }

            ICoreHierarchicalParents parents = await hierarchy.GetParentsAsync();

            // A parent that is already present is kept, so a later link never overrides it.
            if (parents.Any())
            {
                return;
            }

            ICoreDataObject targetCoreDataObject = await link.GetTargetCoreDataObjectAsync();

            if (targetCoreDataObject == null)
            {
                return;
            }

            // The change is made on the mutable form of the parents and then written back to the
            // hierarchy, in that order.
            ICoreMutableHierarchicalParents mutableParents = parents.AsMutable();

            try
            {
                await mutableParents.ChangeParentAsync(targetCoreDataObject);
                await hierarchy.SetParentsAsync(mutableParents);
            }
            catch (InvalidHierarchyModificationException)
            {
                // Can occur if the parent object is not currently loaded, but we must not load it.
            }
        }
    }
}
