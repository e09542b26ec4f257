/*
 * Keeps per-object-type link metadata for derived link handlers and declares the rest of the
 * link-handling contract as abstract members. StoreDescriptions rebuilds a private cache from a
 * dictionary of object descriptions. For each type it keeps the link descriptions and the table
 * sign. Derived classes read that cache through TryGetLinkTypeInfo. Until StoreDescriptions has
 * been called, every lookup fails, so callers must store descriptions first.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Description;

namespace LorleRix.Backend.Interface.Linking
{
    public abstract class BackendLinkHandlerBase : IBackendLinkHandler
    {
        private readonly IDictionary<ObjectTypeName, BackendLinkTypeInfo> _linkTypeInfos =
            new Dictionary<ObjectTypeName, BackendLinkTypeInfo>();

        public abstract string GeneralLinkAttribute { get; }

        public abstract bool LinkDescriptionContainsEffectiveDirectionForDirectedLinks { get; }

        public abstract bool StrictDirectionMatchingForDirectedLinksBetweenDifferentTypes { get; }

        public abstract LinkDescriptionDirection ResolveEffectiveLinkDescriptionDirection(LinkDescription linkDescription,
            ObjectTypeName sourceObjectTypeName, ObjectTypeName targetObjectTypeName);

        public abstract void ResolveLinkQueryResultParameters(IDataObject linkQueryResultDataObject,
            ObjectTypeName sourceObjectTypeName, ObjectTypeName targetObjectTypeName, out string attribute,
            out LinkDirection effectiveLinkDirection, out string sourceRole, out string targetRole);

        public abstract IComparer<ObjectTypeName> LinkTableNameComparer { get; }

        public abstract bool LinkTableContainsBothDirectionsForLinksBetweenSameType { get; }

        public abstract void SetLinkQueryResultParameters(IDataObject linkQueryResultDataObject,
            ObjectTypeName sourceObjectTypeName, ObjectTypeName targetObjectTypeName, string attribute,
            LinkDirection effectiveLinkDirection, LinkDirection tableLinkDirection, string sourceRole,
            string targetRole);

        public abstract string TransitivePrimaryLinkAttribute { get; }

        public abstract bool TryGetPrimaryLinkAttribute(ObjectTypeName sourceObjectTypeName,
            ObjectTypeName parentObjectTypeName, out string primaryLinkAttribute,
            out LinkDirection primaryLinkDirection);

        public abstract string GeneratePrimaryLinkCaption(IDataObject primaryLinkedDataObject);

        public abstract IEnumerable<KeyValuePair<ObjectTypeName, FieldName>> GetParentGuidFields(
            ObjectTypeName sourceObjectTypeName);

        public void StoreDescriptions(IDictionary<ObjectTypeName, DataObjectDescription> descriptions)
        {
            // The cache is emptied before the loop, so types missing from the new set leave no
            // stale entries. An empty dictionary leaves the cache empty.
            _linkTypeInfos.Clear();
            foreach (var kvp in descriptions)
            {
                // The indexer overwrites rather than adds, so each key gets exactly one entry. A
                // null description value would throw a NullReferenceException here, after the
                // cache has already been cleared.
                _linkTypeInfos[kvp.Key] = new BackendLinkTypeInfo(kvp.Value.LinkDescriptions, kvp.Value.TableSign);
            }
        }

        protected bool TryGetLinkTypeInfo(ObjectTypeName objectTypeName, out BackendLinkTypeInfo linkTypeInfo)
        {
            linkTypeInfo = null;
            // Fails when the type has no entry and also when the stored entry is null.
            return _linkTypeInfos != null && _linkTypeInfos.TryGetValue(objectTypeName, out linkTypeInfo) &&
                linkTypeInfo != null;
        }

        /// <summary>
        /// Pairs one type's link descriptions with its table sign. The table sign may be null or
        /// empty, and GwBackendLinkHandler.GetTableSign then falls back to its own mapping.
        /// </summary>
        protected class BackendLinkTypeInfo
        {
            public BackendLinkTypeInfo(ILinkDescriptions linkDescriptions, string tableSign)
            {
                // A null collection becomes an empty LinkDescriptions, so callers such as
                // TryGetPrimaryLinkAttribute can index it without a null check.
                LinkDescriptions = linkDescriptions ?? new LinkDescriptions();
                TableSign = tableSign;
            }

            public ILinkDescriptions LinkDescriptions { get; }

            public string TableSign { get; }
        }
    }
}
