/*
 * Holds the ordered primary-link parent chain of one data object, with ancestors first and the
 * immediate parent last, loaded from the backend. One class implements both the read-only and the
 * mutable interface; AsMutable and AsReadOnly each return a copy, so changes made through one copy
 * never reach another. InitializeAsync must run before ChangeParentAsync, because it sets the
 * object type definition used to check parent types. ChangeParentAsync replaces the chain with the
 * new parent's own ancestors followed by the parent, and RemoveParent cuts the chain at an entry.
 * When the feature is unavailable or the backend fails, the chain is empty.
 */
#region references

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.Backend.Interface;
using LorleRix.Backend.Interface.Linking;
using LorleRix.Backend.Interface.Server.Feature;
using LorleRix.DomainEntity;


#endregion

namespace DorvaLin.Core.Framework.Data.Handler.PrimaryLink
{
    internal class CorePrimaryLinkParents : ICorePrimaryLinkParents, IMutableCorePrimaryLinkParents
    {
        #region constructors

        public CorePrimaryLinkParents(IBackend backend, IObjectTypeDefinitionRepository objectTypeDefinitionRepository,  IServerFeatureSet serverFeatureSet, IBackendLinkHandler backendLinkHandler)
        {
            _backend = backend;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _serverFeatureSet = serverFeatureSet;
            _backendLinkHandler = backendLinkHandler;
        }

        #endregion

        #region fields

        private static readonly ILogger Logger = LogManager.Get<CorePrimaryLinkParents>();

        private readonly IBackend _backend;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IServerFeatureSet _serverFeatureSet;
        private readonly IBackendLinkHandler _backendLinkHandler;

        /// <summary>
        /// Changes to this list are made while holding a lock on the list itself.
        /// </summary>
        private readonly List<CorePrimaryLinkParent> _links = new List<CorePrimaryLinkParent>();
        /// <summary>
        /// The type of the object whose chain this is; it stays null until Initialize runs.
        /// </summary>
        private ObjectTypeDefinition _objectTypeDefinition;

        #endregion

        #region initialization

        /// <summary>
        /// Loads the parents of the object identified by this type and GUID. The result is a lazy
        /// sequence that is only read when SetParents adds it to the list.
        /// </summary>
        public async Task InitializeAsync(ObjectTypeDefinition objectTypeDefinition, GUID guid)
        {
            var corePrimaryLinks = await LoadParentsAsync(objectTypeDefinition.ObjectType.Name, guid);
            Initialize(objectTypeDefinition, corePrimaryLinks);
            
        }

        private void Initialize(ObjectTypeDefinition objectTypeDefinition, IEnumerable<CorePrimaryLinkParent> primaryLinkParents)
        {
            _objectTypeDefinition = objectTypeDefinition;
            SetParents(primaryLinkParents);   
        }

        #endregion

        #region ICorePrimaryLinkParents implementation

        /// <summary>
        /// Throws if the parent's type is not an allowed parent type, or if its name does not
        /// resolve to a type definition. The new parent's own chain is then loaded, ancestors with
        /// the same type name as the new parent are dropped, and the parent is appended. Union also
        /// removes equal duplicates. Example: ancestors [F, Q], where Q has the same type as the
        /// new parent P, give [F, P].
        /// </summary>
        public async Task ChangeParentAsync(ObjectTypeName parentObjectTypeName, GUID parentGuid, string caption)
        {
            if (!_objectTypeDefinition.PrimaryLinkParenTypeNames.Contains(parentObjectTypeName))
            {
                throw new InvalidPrimaryLinkParentModificationException("New parent is not of a valid parent type for this data object");
            }

            var newParent = CreateCorePrimaryLink(parentObjectTypeName, parentGuid, caption);
            if (newParent == null)
            {
                throw new InvalidPrimaryLinkParentModificationException("New parent does not a valid object type");
            }

            var grandParents = await LoadParentsAsync(parentObjectTypeName, parentGuid);

            var newParents = grandParents
                .Where(parentOfNewParent => (UpperCaseString) parentOfNewParent.ObjectType.Name != (UpperCaseString) newParent.ObjectType.Name)
                .Union(new[] {newParent});

            SetParents(newParents);
        }

        /// <summary>
        /// Builds the caption from the backend's caption for the wrapped data object, then takes
        /// the path above.
        /// </summary>
        public Task ChangeParentAsync(ICoreDataObject coreDataObject)
        {
            var caption = _backendLinkHandler.GeneratePrimaryLinkCaption(coreDataObject.WrappedDataObject);
            return ChangeParentAsync(coreDataObject.ObjectTypeName, coreDataObject.GGUID, caption);
        }

        /// <summary>
        /// Finds the first entry with a matching type name and GUID and removes it together with
        /// everything after it, that is, the entries below it in the chain. Example: removing B
        /// from [A, B, C] means RemoveRange(1, 2), which leaves [A]. Throws if no entry matches.
        /// </summary>
        public void RemoveParent(ICorePrimaryLinkParent parentToRemove)
        {
            lock (_links)
            {
                var indexOfParentLink = _links.FindIndex(link =>
                    (UpperCaseString)link.ObjectType.Name == (UpperCaseString)parentToRemove.ObjectType.Name &&
                     link.Guid == parentToRemove.Guid);

                if (indexOfParentLink < 0)
                {
                    throw new InvalidPrimaryLinkParentModificationException("Specified primary link was not found");
                }

                _links.RemoveRange(indexOfParentLink, _links.Count - indexOfParentLink);
            }
        }

        #endregion

        #region load/modify parents

        private void SetParents(IEnumerable<CorePrimaryLinkParent> primaryLinkParents)
        {
            lock (_links)
            {
                _links.Clear();
                _links.AddRange(primaryLinkParents);
            }
        }

        /// <summary>
        /// A null GUID, or a server without primary-link loading, gives an empty chain without
        /// calling the backend. A BackendException is logged and also gives an empty chain; other
        /// exceptions propagate.
        /// </summary>
        private async Task<IEnumerable<CorePrimaryLinkParent>> LoadParentsAsync(ObjectTypeName objectTypeName, GUID guid)
        {
            if(guid == null || !_serverFeatureSet.PrimaryLinkLoading.IsAvailable)
            {
                return Enumerable.Empty<CorePrimaryLinkParent>();
            }
            try
            {
                var primaryLinkParentList = await _backend.GetPrimaryLinkParents(objectTypeName, guid);
                return CreateCorePrimaryLinks(primaryLinkParentList);
            }
            catch (BackendException e)
            {
                Logger.Error("Failed loading primary link parents.", e);
                return Enumerable.Empty<CorePrimaryLinkParent>();
            }
        }

        /// <summary>
        /// A lazy iterator that stops at the first entry whose type cannot be resolved rather than
        /// skipping it, so [A, X, C] with X unresolved yields only [A].
        /// </summary>
        private IEnumerable<CorePrimaryLinkParent> CreateCorePrimaryLinks(IEnumerable<PrimaryLinkParent> primaryLinkParentList)
        {
            foreach (var primaryLinkParent in primaryLinkParentList)
            {
                var corePrimaryLink = CreateCorePrimaryLink(primaryLinkParent);
                if (corePrimaryLink == null)
                {
                    break;
                }

                yield return corePrimaryLink;

            } 
        }

        private CorePrimaryLinkParent CreateCorePrimaryLink(PrimaryLinkParent primaryLinkParent)
        {
            return CreateCorePrimaryLink(primaryLinkParent.ObjectTypeName, primaryLinkParent.Guid, primaryLinkParent.Caption);
        }

        private CorePrimaryLinkParent CreateCorePrimaryLink(ObjectTypeName parentObjectTypeName, GUID parentGuid, string caption)
        {
            ObjectTypeDefinition objectTypeDefinition;
            if (!TryResolveObjectTypeDefinition(parentObjectTypeName, out objectTypeDefinition))
            {
                return null;
            }

            return new CorePrimaryLinkParent(objectTypeDefinition, parentGuid, caption);
        }

        /// <summary>
        /// Both a null result and DefinitionNotFoundException count as not resolved.
        /// </summary>
        private bool TryResolveObjectTypeDefinition(ObjectTypeName objectTypeName, out ObjectTypeDefinition objectTypeDefinition)
        {
            try
            {
                objectTypeDefinition = _objectTypeDefinitionRepository.ResolveByObjectTypeName(objectTypeName);
                return objectTypeDefinition != null;
            }
            catch (DefinitionNotFoundException)
            {
                objectTypeDefinition = null;
                return false;
            }
        }

        #endregion

        #region handling of mutability

        /// <summary>
        /// The clone gets its own list filled with the same entry objects; entries have no setters,
        /// so sharing them is harmless. Changes to the clone's list leave this list unchanged.
        /// </summary>
        private CorePrimaryLinkParents Clone()
        {
            var clone = new CorePrimaryLinkParents(_backend, _objectTypeDefinitionRepository, _serverFeatureSet, _backendLinkHandler);
            clone.Initialize(_objectTypeDefinition, _links);

            return clone;
        }

        public IMutableCorePrimaryLinkParents AsMutable()
        {
            return Clone();
        }

        /// <summary>
        /// Also a copy, so a chain handed out as read-only is not affected by later changes to this
        /// instance.
        /// </summary>
        public ICorePrimaryLinkParents AsReadOnly()
        {
            return Clone();
        }

        #endregion

        #region IEnumerable<T> implementation

        /// <summary>
        /// Enumerates the live list, so it reflects later SetParents and RemoveParent calls on this
        /// instance.
        /// </summary>
        public IEnumerator<ICorePrimaryLinkParent> GetEnumerator()
        {
            return _links.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
