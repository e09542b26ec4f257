/*
 * Serves reads of general settings, email bodies, link hierarchies and linked records from either
 * the remote path (the base interceptor) or `_localBackend`. The email and link methods share one
 * pattern: when `OfflineModeEnabled` is false they try the base call first and switch to the local
 * backend only when a `NoConnectionException` escapes it. When offline mode is on, the base call
 * is skipped entirely. `GetGeneralSettings` instead hands its base call to `GetMetadataAsync` as a
 * delegate.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Rest;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Settings;
using LorleRix.DomainEntity.Tagging;

namespace DorvaLin.Core.Storage.Common.Backend
{
  public partial class CombinedBackend : BackendInterceptor
	{
	  /// <summary>
	  /// The base call is wrapped in a lambda, so it does not run here; `GetMetadataAsync` decides
	  /// when and whether to invoke it, with `cachedEtag` passed through unchanged.
	  /// </summary>
	  public override async Task<GeneralSettingsObject> GetGeneralSettings(string cachedEtag, CancellationToken? cancellationToken = null)
    {
      return await GetMetadataAsync(() => base.GetGeneralSettings(cachedEtag, cancellationToken));
    }

    public override async Task<BinaryResponse> GetEmailBody(GUID emailGguid, CancellationToken? cancellationToken = null)
    {
      // `OfflineModeEnabled` is read once, at the start of the call, to choose the route.
      if (!OfflineModeEnabled)
      {
        try
        {
          // Awaiting inside the try is what lets a connection failure raised asynchronously reach
          // the catch below.
          return await base.GetEmailBody(emailGguid, cancellationToken);
        }
        catch (NoConnectionException)
        {
          // Only `NoConnectionException` triggers the fallback. Any other exception from the base
          // call, including cancellation, propagates to the caller.
          return await _localBackend.GetEmailBody(emailGguid, cancellationToken);
        }
      }

      // In offline mode the local backend answers directly, with no remote attempt.
      return await _localBackend.GetEmailBody(emailGguid, cancellationToken);

    }

    public override async Task<HierarchicalLinkParentList> GetLinkHierarchy(ObjectTypeName objectTypeName, GUID guid, string linkHierarchyId,
      CancellationToken? cancellationToken = null)
    {
      // Same routing as `GetEmailBody`: remote first, local on lost connection, local only when
      // offline.
      if (!OfflineModeEnabled)
      {
        try
        {
          return await base.GetLinkHierarchy(objectTypeName, guid, linkHierarchyId, cancellationToken);
        }
        catch (NoConnectionException)
        {
          return await _localBackend.GetLinkHierarchy(objectTypeName, guid, linkHierarchyId, cancellationToken);
        }
      }

      return await _localBackend.GetLinkHierarchy(objectTypeName, guid, linkHierarchyId, cancellationToken);
    }

    public override async Task<IDataObject> GetLinkedDataObject(ObjectTypeName sourceObjectTypeName, GUID sourceGuid,
      ObjectTypeName targetObjectTypeName, LinkQueryDescription linkQueryDescription, bool considerUncommittedRecords, IReadOnlyCollection<FieldName> fields,
      CancellationToken? cancellationToken = null)
    {
      if (!OfflineModeEnabled)
      {
        try
        {
          // `considerUncommittedRecords` and `fields` go unchanged to both backends, so either
          // side is asked the same question.
          return await base.GetLinkedDataObject(sourceObjectTypeName, sourceGuid, targetObjectTypeName, linkQueryDescription, considerUncommittedRecords, fields, cancellationToken);
        }
        catch (NoConnectionException)
        {
          return await _localBackend.GetLinkedDataObject(sourceObjectTypeName, sourceGuid, targetObjectTypeName, linkQueryDescription, considerUncommittedRecords, fields, cancellationToken);
        }
      }

      return await _localBackend.GetLinkedDataObject(sourceObjectTypeName, sourceGuid, targetObjectTypeName, linkQueryDescription, considerUncommittedRecords, fields, cancellationToken);
    }

    public override async Task<IDataObjectList> GetLinkedDataObjects(ObjectTypeName sourceObjectTypeName, GUID sourceGuid,
      ObjectTypeName targetObjectTypeName, IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions, Query query, string searchTerm,
      IReadOnlyCollection<SmartTag> smartTags, int page, int entriesPerPage, IReadOnlyCollection<FieldName> fields,
      bool needsLinkAttributes, bool excludePrivateForeignRecords, bool includeUncommittedRecords, CancellationToken? cancellationToken = null)
    {
      if (!OfflineModeEnabled)
      {
        try
        {
          // Every argument, including `page` and `entriesPerPage`, is forwarded unchanged. A
          // fallback therefore asks the local backend for the same page number and page size as
          // the remote request.
          return await base.GetLinkedDataObjects(sourceObjectTypeName, sourceGuid, targetObjectTypeName, linkQueryDescriptions, query, searchTerm,
            smartTags, page, entriesPerPage, fields, needsLinkAttributes, excludePrivateForeignRecords, includeUncommittedRecords, cancellationToken);
        }
        catch (NoConnectionException)
        {
          return await _localBackend.GetLinkedDataObjects(sourceObjectTypeName, sourceGuid, targetObjectTypeName, linkQueryDescriptions, query, searchTerm,
            smartTags, page, entriesPerPage, fields, needsLinkAttributes, excludePrivateForeignRecords, includeUncommittedRecords, cancellationToken);
        }
      }

      // This is the offline route, and the call is identical to the fallback call above.
      return await _localBackend.GetLinkedDataObjects(sourceObjectTypeName, sourceGuid, targetObjectTypeName, linkQueryDescriptions, query, searchTerm,
        smartTags, page, entriesPerPage, fields, needsLinkAttributes, excludePrivateForeignRecords, includeUncommittedRecords, cancellationToken);
    }

  }
}
