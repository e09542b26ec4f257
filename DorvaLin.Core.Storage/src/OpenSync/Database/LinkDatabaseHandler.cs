/*
 * Keeps a local link table in step with a server, using an OfflineStatus on each row to track
 * local changes until they are uploaded. UpdateLinks inserts or replaces rows built from SyncLink
 * values, and RemoveLinks and ClearUploadedLinks delete rows by Guid. LoadLinks builds a LINQ
 * expression from the source type, source guid and target type, chooses left or right matching by
 * the backend's table-name order, and can OR in attribute, role and direction filters. Each
 * matching row is mapped back to a source-first LinkResultObject. SaveLinks records local edits
 * with deletions first, and for same-type links it also writes a mirrored row when the backend
 * stores both directions.
 */
using VelreRa.Extensions;
using DorvaLin.Core.Storage.Common;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using DorvaLin.Core.Storage.Databases;
using DorvaLin.Core.Storage.OpenSync.Database.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using LorleRix.Backend.Server.Feature;
using LorleRix.Backend.Services.Linking;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;

namespace DorvaLin.Core.Storage.OpenSync.Database
{
  public class LinkDatabaseHandler : OpenSyncDatabaseHandlerBase, ILinkDatabaseHandler
  {
    /// <summary>
    /// Supplies the comparer that decides which type is stored on the left, and the flags for
    /// mirrored same-type rows and for strict direction matching.
    /// </summary>
    private readonly IBackendLinkHandler _backendLinkHandler;
    /// <summary>
    /// Role filters are used only when both LinkQueryingWithRoles and SyncReturnsLinkRoles report
    /// available.
    /// </summary>
    private readonly IServerFeatureSet _serverFeatureSet;

    public LinkDatabaseHandler(IDatabaseRepository databaseRepository, IBackendLinkHandler backendLinkHandler,
      IServerFeatureSet serverFeatureSet) : base(databaseRepository)
    {
      _backendLinkHandler = backendLinkHandler;
      _serverFeatureSet = serverFeatureSet;
    }

    /// <summary>
    /// Returns every row not marked Unchanged, so Added, Deleted and Technical rows are all
    /// reported as pending changes.
    /// </summary>
    public async Task<IEnumerable<OpenSyncLink>> GetChangedLinks()
    {
      var connection = await GetConnectionAsync();
      return await connection.QueryAsync<OpenSyncLink>(link => link.OfflineStatus != OpenSyncLinkStatus.Unchanged);
    }

    /// <summary>
    /// All deletes run inside one transaction and match on Guid only, so a row is removed whatever
    /// its current OfflineStatus is.
    /// </summary>
    public async Task ClearUploadedLinks(List<OpenSyncLink> uploadedChanges)
    {
      IDatabaseConnection connection = await GetConnectionAsync();
      await connection.RunInTransactionAsync(transaction =>
      {
        foreach (OpenSyncLink uploadedChange in uploadedChanges)
        {
          transaction.Delete<OpenSyncLink>(linkRow => linkRow.Guid == uploadedChange.Guid);
        }
      });
    }

    public async Task UpdateLinks(IEnumerable<SyncLink> links)
    {
      IDatabaseConnection connection = await GetConnectionAsync();
      // Direction is stored as its string value; CreateDirectionCriteria compares against the same
      // string form, and CreateLinkResultObject parses it back, so the two forms must stay
      // consistent. OfflineStatus is not set here.
      var syncLinks = links.Select(link => new OpenSyncLink
      {
        Guid = link.Guid,
        LeftGuid = link.LeftGuid,
        LeftObjectTypeName = link.LeftObjectTypeName,
        LeftRole = link.LeftRole,
        RightGuid = link.RightGuid,
        RightObjectTypeName = link.RightObjectTypeName,
        RightRole = link.RightRole,
        Attribute = link.Attribute,
        Direction = EnumExtensions.ToStringValue(link.Direction)
      });
      // Rows whose key matches an existing row replace it instead of adding a duplicate.
      await connection.InsertOrReplaceAllAsync(syncLinks);
    }

    /// <summary>
    /// Deletes by Guid in one transaction, regardless of OfflineStatus; an empty sequence does
    /// nothing.
    /// </summary>
    public async Task RemoveLinks(IEnumerable<string> linkGuids)
    {
      IDatabaseConnection connection = await GetConnectionAsync();
      await connection.RunInTransactionAsync(transaction =>
      {
        foreach (string linkGuid in linkGuids)
        {
          transaction.Delete<OpenSyncLink>(linkRow => linkRow.Guid == linkGuid);
        }
      });
    }

    public async Task<IEnumerable<LinkResultObject>> LoadLinks(ObjectTypeName sourceObjectTypeName,
      GUID sourceGuid, ObjectTypeName targetObjectTypeName,
      IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions = null)
    {
      // A null or empty source type, source guid or target type returns no links without querying.
      if (string.IsNullOrEmpty(sourceObjectTypeName) || string.IsNullOrEmpty(sourceGuid) || string.IsNullOrEmpty(targetObjectTypeName))
      {
        return Enumerable.Empty<LinkResultObject>();
      }
      // QueryLinksAsync already excludes locally deleted rows, so links removed through SaveLinks
      // stop showing before they are uploaded.
      IReadOnlyList<OpenSyncLink> openSyncLinks = await QueryLinksAsync(linkQueryBuilder =>
      {
        ApplySidesCriteria(linkQueryBuilder, sourceObjectTypeName, sourceGuid, targetObjectTypeName, linkQueryDescriptions);
      });
      // The rows are already loaded, but the projection is lazy and runs each time the result is
      // enumerated.
      return openSyncLinks.Select(link => CreateLinkResultObject(link, sourceObjectTypeName, sourceGuid));
    }

    public async Task<IEnumerable<LinkResultObject>> LoadLinks(ObjectTypeName sourceObjectTypeName,
      GUID sourceGuid, IReadOnlyCollection<ObjectTypeName> targetObjectTypeNames)
    {
      // A null collection returns empty. An empty collection also returns empty, because the loop
      // never runs.
      if (string.IsNullOrEmpty(sourceObjectTypeName) || string.IsNullOrEmpty(sourceGuid) || targetObjectTypeNames == null)
      {
        return Enumerable.Empty<LinkResultObject>();
      }
      List<LinkResultObject> openSyncLinkResults = new List<LinkResultObject>();
      // Runs one query per target type without description filters and appends the results in the
      // order of targetObjectTypeNames.
      foreach (ObjectTypeName targetObjectTypeName in targetObjectTypeNames)
      {
        IReadOnlyList<OpenSyncLink> openSyncLinks = await QueryLinksAsync(linkQueryBuilder =>
        {
          ApplySidesCriteria(linkQueryBuilder,
            sourceObjectTypeName, sourceGuid, targetObjectTypeName);
        });
        IEnumerable<LinkResultObject> openSyncLinkResult =
          openSyncLinks.Select(link => CreateLinkResultObject(link, sourceObjectTypeName, sourceGuid));
        openSyncLinkResults.AddRange(openSyncLinkResult);
      }
      return openSyncLinkResults;
    }

    /// <summary>
    /// Always adds the not-Deleted filter first, then lets the caller add the side and description
    /// criteria to the same query.
    /// </summary>
    private async Task<IReadOnlyList<OpenSyncLink>> QueryLinksAsync(
      Action<IDatabaseQuery<OpenSyncLink>> additionalQueryAction)
    {
      IDatabaseConnection connection = await GetConnectionAsync();
      return await connection.QueryAsync<OpenSyncLink>(query =>
      {
        query.Where(link => link.OfflineStatus != OpenSyncLinkStatus.Deleted);
        additionalQueryAction(query);
      });
    }

    private void ApplySidesCriteria(IDatabaseQuery<OpenSyncLink> linkQuery, string sourceTypeName, string sourceGuid, string targetTypeName, IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions = null)
    {
      // Type names are compared case-insensitively here to choose between same-type and
      // different-type matching.
      if (string.Equals(sourceTypeName, targetTypeName, StringComparison.OrdinalIgnoreCase))
      {
        ApplySameTypeSidesCriteria(linkQuery, sourceTypeName, sourceGuid, linkQueryDescriptions);
      }
      else
      {
        ApplyDifferentTypeSidesCriteria(linkQuery, sourceTypeName, sourceGuid, targetTypeName, linkQueryDescriptions);
      }
    }

    private void ApplySameTypeSidesCriteria(IDatabaseQuery<OpenSyncLink> linkQuery, string typeName, string sourceGuid,
      IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions)
    {
      // When both directions are stored, every same-type link has a row with the source on the
      // left, so matching the left guid alone finds it.
      if (_backendLinkHandler.LinkTableContainsBothDirectionsForLinksBetweenSameType)
      {
        linkQuery.Where(CreateLeftToRightSidesCriteria(typeName, sourceGuid, typeName, linkQueryDescriptions));
      }
      else
      {
        Expression<Func<OpenSyncLink, bool>> leftToRight =
          CreateLeftToRightSidesCriteria(typeName, sourceGuid, typeName, linkQueryDescriptions);
        Expression<Func<OpenSyncLink, bool>> rightToLeft =
          CreateRightToLeftSidesCriteria(typeName, typeName, sourceGuid, linkQueryDescriptions);
        // For same type links we don't do a strict check for source and target guid in query. Instead we take all links for a given guid
        // and then check which guid of the download link matches source guid. Guid used in query is either left or right guid.
        // Ex: Let's say there is a link between e1 and e2 that is considered to be of the same type. We are executing the following query:
        // select * from SYNC_LINKS where type_left='E' and guid_left='e1' OR type_rigth='E' and guid_right='e1'
        Expression<Func<OpenSyncLink, bool>> combinedOrExpression = leftToRight.CombineOrElse(rightToLeft);
        linkQuery.Where(combinedOrExpression);
      }
    }

    private void ApplyDifferentTypeSidesCriteria(IDatabaseQuery<OpenSyncLink> linkQuery,
      string sourceTypeName, string sourceGuid, string targetTypeName, IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions)
    {
      // The comparer fixes which type sits on the left in the table. Example: if it orders "A"
      // before "B" and the source is "B" with target "A", the result is greater than zero, so rows
      // with left type A, right type B and RightGuid equal to the source guid are matched.
      if (_backendLinkHandler.LinkTableNameComparer.Compare(sourceTypeName, targetTypeName) <= 0)
      {
        linkQuery.Where(CreateLeftToRightSidesCriteria(sourceTypeName, sourceGuid, targetTypeName, linkQueryDescriptions));
      }
      else
      {
        linkQuery.Where(CreateRightToLeftSidesCriteria(targetTypeName, sourceTypeName, sourceGuid, linkQueryDescriptions));
      }
    }

    /// <summary>
    /// Constrains both types and the left guid but not the right guid, so every link from the
    /// source to any object of the right type matches. The same-type flag here uses a
    /// case-sensitive Equals.
    /// </summary>
    private Expression<Func<OpenSyncLink, bool>> CreateLeftToRightSidesCriteria(
      string leftTypeName, string leftGuid, string rightTypeName, IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions)
    {
      return
        CombineSideExpressionWithQueryDescriptionExpression(link => (link.LeftObjectTypeName == leftTypeName) &&
        (link.RightObjectTypeName == rightTypeName) && (link.LeftGuid == leftGuid), CreateQueryDescriptionsCriteria(linkQueryDescriptions, leftTypeName.Equals(rightTypeName), reverseLookup: false));
    }

    /// <summary>
    /// Mirror of the left-to-right criteria with the source on the right; reverseLookup makes the
    /// description filters swap roles and reverse direction.
    /// </summary>
    private Expression<Func<OpenSyncLink, bool>> CreateRightToLeftSidesCriteria(
      string leftTypeName, string rightTypeName, string rightGuid, IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions)
    {
      return
        CombineSideExpressionWithQueryDescriptionExpression(link => (link.LeftObjectTypeName == leftTypeName) &&
          (link.RightObjectTypeName == rightTypeName) && (link.RightGuid == rightGuid), CreateQueryDescriptionsCriteria(linkQueryDescriptions, leftTypeName.Equals(rightTypeName), reverseLookup: true));
    }

    private Expression<Func<OpenSyncLink, bool>> CombineSideExpressionWithQueryDescriptionExpression(
      Expression<Func<OpenSyncLink, bool>> sideExpression, Expression<Func<OpenSyncLink, bool>> queryDescriptionExpression)
    {
      // A null description expression means no attribute, role or direction filter applies.
      if (queryDescriptionExpression == null)
      {
        return sideExpression;
      }
      return sideExpression.CombineAndAlso(queryDescriptionExpression);
    }

    private Expression<Func<OpenSyncLink, bool>> CreateQueryDescriptionsCriteria(
      IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions, bool sameObjectTypes, bool reverseLookup)
    {
      // A null list and an empty list both produce null, because the loop never assigns anything,
      // so neither adds a filter.
      if (linkQueryDescriptions == null)
      {
        return null;
      }
      bool useRolesWhenAvailable = _serverFeatureSet.LinkQueryingWithRoles.IsAvailable && _serverFeatureSet.SyncReturnsLinkRoles.IsAvailable;
      Expression<Func<OpenSyncLink, bool>> queryDescriptionsCriteriaExpression = null;
      foreach (LinkQueryDescription queryDescription in linkQueryDescriptions)
      {
        Expression<Func<OpenSyncLink, bool>> queryDescriptionCriteriaExpression;
        // Roles are used only when both server features are available and the description has both
        // roles set; otherwise the attribute and optional direction are matched.
        if (useRolesWhenAvailable && !string.IsNullOrEmpty(queryDescription.SourceRole) && !string.IsNullOrEmpty(queryDescription.TargetRole))
        {
          queryDescriptionCriteriaExpression = CreateQueryDescriptionCriteriaWithRoles(queryDescription, reverseLookup);
        }
        else
        {
          queryDescriptionCriteriaExpression =
            CreateQueryDescriptionCriteriaWithoutRoles(queryDescription, sameObjectTypes, reverseLookup);
        }

        if (queryDescriptionsCriteriaExpression == null)
        {
          queryDescriptionsCriteriaExpression = queryDescriptionCriteriaExpression;
        }
        else
        {
          // Descriptions are ORed together, so a row passes if it satisfies any one of them.
          queryDescriptionsCriteriaExpression = queryDescriptionsCriteriaExpression.CombineOrElse(queryDescriptionCriteriaExpression);
        }
      }
      return queryDescriptionsCriteriaExpression;
    }

    private Expression<Func<OpenSyncLink, bool>> CreateQueryDescriptionCriteriaWithRoles(
      LinkQueryDescription linkQueryDescription, bool reverseLookup)
    {
      // With reverse lookup the source is stored on the right, so the description's SourceRole is
      // compared with RightRole and TargetRole with LeftRole. Direction is not checked on this
      // path.
      if (reverseLookup)
      {
        return
          link => Like(link.Attribute, linkQueryDescription.Attribute) && (link.LeftRole == linkQueryDescription.TargetRole) &&
            (link.RightRole == linkQueryDescription.SourceRole);
      }
      return link => Like(link.Attribute, linkQueryDescription.Attribute) && (link.LeftRole == linkQueryDescription.SourceRole) &&
        (link.RightRole == linkQueryDescription.TargetRole);
    }

    private Expression<Func<OpenSyncLink, bool>> CreateQueryDescriptionCriteriaWithoutRoles(
      LinkQueryDescription linkQueryDescription, bool sameObjectTypes, bool reverseLookup)
    {
      Expression<Func<OpenSyncLink, bool>> queryDescriptionCriteria = link => Like(link.Attribute, linkQueryDescription.Attribute);
      // Without a direction the description filters on attribute alone.
      if (!linkQueryDescription.Direction.HasValue)
      {
        return queryDescriptionCriteria;
      }
      LinkDirection linkDirection = linkQueryDescription.Direction.Value;
      // The description's direction is given from the source's point of view. When the source is
      // stored on the right, it is reversed before being turned into a table direction.
      if (reverseLookup)
      {
        linkDirection = linkDirection.Reverse();
      }
      Expression<Func<OpenSyncLink, bool>> directionCriteria = CreateDirectionCriteria(linkDirection.ToLinkTableDirection(), sameObjectTypes);
      return queryDescriptionCriteria.CombineAndAlso(directionCriteria);
    }

    private Expression<Func<OpenSyncLink, bool>> CreateDirectionCriteria(LinkTableDirection direction, bool sameObjectTypeQuery)
    {
      // Exact direction matching applies to same-type queries, to bidirectional links, and
      // whenever the backend demands strict matching.
      if (sameObjectTypeQuery || direction == LinkTableDirection.Bidirectional || _backendLinkHandler.StrictDirectionMatchingForDirectedLinksBetweenDifferentTypes)
      {
        // The string is computed outside the lambda so the expression compares against a captured
        // value.
        string directionString = direction.ToStringValue();
        return link => link.Direction == directionString;
      }
      // If calling query using CRMWS v4.49 - take all bidirectional links into consideration
      string leftToRightDirectionString = LinkTableDirection.LeftToRight.ToStringValue();
      string rightToLeftDirectionString = LinkTableDirection.RightToLeft.ToStringValue();
      return link => (link.Direction == leftToRightDirectionString) || (link.Direction == rightToLeftDirectionString);
    }

    private LinkResultObject CreateLinkResultObject(OpenSyncLink link, ObjectTypeName sourceObjectTypeName, GUID sourceGuid)
    {
      // The left side counts as source only if both type and guid match case-insensitively.
      // Otherwise the right side is taken as source, which covers same-type rows found through the
      // OR query with the source guid on the right.
      bool leftIsSource = string.Equals(sourceObjectTypeName, link.LeftObjectTypeName, StringComparison.OrdinalIgnoreCase) &&
         string.Equals(sourceGuid, link.LeftGuid, StringComparison.OrdinalIgnoreCase);
      LinkTableDirection direction = link.Direction.ToEnumValue<LinkTableDirection>();
      LinkDirection linkDirection = direction.ToLinkDirection();
      if (leftIsSource)
      {
        return new LinkResultObject(link.LeftObjectTypeName, link.LeftGuid, link.LeftRole, link.RightObjectTypeName, link.RightGuid, link.RightRole, linkDirection, direction, link.Attribute);
      }
      // Example: a row with Left (E,e2), Right (E,e1) and source (E,e1) gives source e1, target
      // e2, and the reversed LinkDirection. The table direction is passed unchanged.
      return new LinkResultObject(link.RightObjectTypeName, link.RightGuid, link.RightRole, link.LeftObjectTypeName, link.LeftGuid, link.LeftRole,
        linkDirection.Reverse(), direction, link.Attribute);
    }

    public async Task SaveLinks(IReadOnlyCollection<LinkObject> linksToCreate, IReadOnlyCollection<LinkObject> linksToDelete)
    {
      // Null collections count as empty. Deletions run before creations, one link at a time and
      // without a shared transaction, so a link in both lists has its creation written last.
      foreach (var link in linksToDelete ?? Enumerable.Empty<LinkObject>())
      {
        await MarkLinkAsDeleted(link);
      }
      foreach (var link in linksToCreate ?? Enumerable.Empty<LinkObject>())
      {
        await MarkLinkAsAdded(link);
      }
    }

    private async Task MarkLinkAsAdded(LinkObject link)
    {
      IDatabaseConnection connection = await GetConnectionAsync();
      // CreateTableOrdered places the two sides in table order using the same comparer the queries
      // use, so written rows line up with the left/right criteria.
      LinkTableObject linkTableObject = LinkTableObject.CreateTableOrdered(link,
        _backendLinkHandler.LinkTableNameComparer);
      await MarkTableLinkAsAdded(linkTableObject, OpenSyncLinkStatus.Added, connection);
      // The mirrored row is stored as Technical, not Added, keeping it separate from the user's
      // change while still reporting it through GetChangedLinks.
      if ((_backendLinkHandler.LinkTableContainsBothDirectionsForLinksBetweenSameType) && (link.Source.ObjectTypeName == link.Target.ObjectTypeName))
      {
        LinkTableObject leftToRightLinkTableObject = linkTableObject.Reverse();
        await MarkTableLinkAsAdded(leftToRightLinkTableObject, OpenSyncLinkStatus.Technical, connection);
      }
    }

    private async Task MarkTableLinkAsAdded(LinkTableObject linkTableObject, OpenSyncLinkStatus linkStatus, IDatabaseConnection connection)
    {
      // The row is built from the table object with the given status, and a row with a matching
      // key is replaced.
      OpenSyncLink dbLink = new OpenSyncLink(linkTableObject)
      {
        OfflineStatus = linkStatus
      };

      await connection.InsertOrReplaceAsync(dbLink);
    }

    private async Task MarkLinkAsDeleted(LinkObject link)
    {
      IDatabaseConnection connection = await GetConnectionAsync();
      LinkTableObject linkTableObject = LinkTableObject.CreateTableOrdered(link,
        _backendLinkHandler.LinkTableNameComparer);
      await MarkTableLinkAsDeleted(linkTableObject, connection);
      // When the backend keeps both directions, the mirrored row is marked as deleted too, so the
      // pair stays consistent.
      if ((_backendLinkHandler.LinkTableContainsBothDirectionsForLinksBetweenSameType) && (link.Source.ObjectTypeName == link.Target.ObjectTypeName))
      {
        LinkTableObject leftToRightLinkTableObject = linkTableObject.Reverse();
        await MarkTableLinkAsDeleted(leftToRightLinkTableObject, connection);
      }
    }

    private async Task MarkTableLinkAsDeleted(LinkTableObject linkTableObject, IDatabaseConnection connection)
    {
      // This lookup does not use QueryLinksAsync, so rows already marked Deleted are found too and
      // simply marked Deleted again.
      IReadOnlyList<OpenSyncLink> existingLinks = await GetOpenSyncLinks(linkTableObject.Left.ObjectTypeName,
        linkTableObject.Left.Guid,
        linkTableObject.Right.ObjectTypeName, 
        linkTableObject.Right.Guid,
        linkTableObject.Attribute,
        linkTableObject.Direction, 
        connection);
      bool MatchesTableLinkRoles(OpenSyncLink link) => MatchesLinkRoles(link, linkTableObject.Left.Role, linkTableObject.Right.Role);
      // Of the rows matching sides, attribute and direction, the first whose roles are compatible
      // is used.
      OpenSyncLink existingLink = existingLinks.FirstOrDefault(MatchesTableLinkRoles);
      if (existingLink != null)
      {
        await MarkExistingLinkAsDeleted(existingLink, connection);
      }
      else
      {
        // With no matching row, a Deleted row is still inserted so the deletion is recorded as a
        // pending change.
        await InsertDeletedLink(linkTableObject, connection);
      }
    }

    private bool MatchesLinkRoles(OpenSyncLink link, string leftRole, string rightRole)
    {
      // Empty roles act as a wildcard on either side. Requested ("", "") matches any row; a stored
      // row with both roles empty matches any request; ("a","b") matches ("A","B"); ("a","")
      // against a stored ("a","b") fails.
      if ((string.IsNullOrEmpty(leftRole) && string.IsNullOrEmpty(rightRole)) ||
        (string.IsNullOrEmpty(link.LeftRole) && string.IsNullOrEmpty(link.RightRole)))
      {
        return true;
      }
      return string.Equals(link.LeftRole, leftRole, StringComparison.OrdinalIgnoreCase) && string.Equals(link.RightRole, rightRole, StringComparison.OrdinalIgnoreCase);
    }

    private async Task MarkExistingLinkAsDeleted(OpenSyncLink existingLink, IDatabaseConnection connection)
    {
      // Unchanged or Technical rows are kept and set to Deleted, so GetChangedLinks reports them
      // and QueryLinksAsync hides them.
      if (existingLink.OfflineStatus == OpenSyncLinkStatus.Added)
      {
        // Need to keep previous state. e.g. If link was added only locally it should be considered as non existing
        await connection.DeleteAsync<OpenSyncLink>(row => row.Guid == existingLink.Guid);
      }
      else
      {
        // Need to keep previous state. e.g. If link was already existing on server it should be considered as existing until uploaded
        existingLink.OfflineStatus = OpenSyncLinkStatus.Deleted;
        await connection.InsertOrReplaceAsync(existingLink);
      }
    }

    private async Task InsertDeletedLink(LinkTableObject linkTableObject,
      IDatabaseConnection connection)
    {
      // Builds a fresh row from the table object marked Deleted and inserts or replaces it by key.
      OpenSyncLink dbLink = new OpenSyncLink(linkTableObject)
      {
        OfflineStatus = OpenSyncLinkStatus.Deleted
      };

      await connection.InsertOrReplaceAsync(dbLink);
    }

    private async Task<IReadOnlyList<OpenSyncLink>> GetOpenSyncLinks(ObjectTypeName leftObjectTypeName, GUID leftGuid,
      ObjectTypeName rightObjectTypeName, GUID rightGuid,
      string linkAttribute, LinkTableDirection direction, IDatabaseConnection connection)
    {
      // The values are turned into strings first so the expression captures plain strings.
      string leftTypeString = leftObjectTypeName.ToString();
      string leftGuidString = leftGuid.ToString();
      string rightTypeString = rightObjectTypeName.ToString();
      string rightGuidString = rightGuid.ToString();
      Expression<Func<OpenSyncLink, bool>> nameExpression = link =>
        (link.LeftObjectTypeName == leftTypeString) && (link.LeftGuid == leftGuidString) &&
        (link.RightObjectTypeName == rightTypeString) && (link.RightGuid == rightGuidString) && Like(link.Attribute, linkAttribute);
      // Same-type detection here uses == on ObjectTypeName, whereas ApplySidesCriteria compares
      // type names case-insensitively.
      Expression<Func<OpenSyncLink, bool>> directionExpression = CreateDirectionCriteria(direction, leftObjectTypeName == rightObjectTypeName);
      nameExpression = nameExpression.CombineAndAlso(directionExpression);
      return await connection.QueryAsync<OpenSyncLink>(nameExpression);
    }


    /// <summary>
    /// Despite its name, this is a case-insensitive equality check with no pattern matching; two
    /// null strings count as equal.
    /// </summary>
    private static bool Like(string argument1, string argument2)
    {
      return string.Equals(argument1, argument2, StringComparison.OrdinalIgnoreCase);
    }
  }
}
