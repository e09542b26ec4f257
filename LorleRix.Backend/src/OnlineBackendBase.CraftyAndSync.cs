/*
 * Wraps REST endpoints of the online backend for subscription checks, phone number formatting,
 * journals, tags, Crafty apps, icons, app settings, HTML5 content packages, calendar
 * synchronization, recurrent events and grouped aggregation. Most methods first call an
 * EnsureAtLeastApiVersion check for the backend's API version. They then build a relative URL with
 * its query string and pass it, with an optional JSON body and cached ETag, to the inherited
 * RestRequest helpers. The generic RestRequest<T> returns typed results, and the non-generic form
 * returns raw content as a StreamWithETag. The icon methods copy or parse that stream into a
 * MemoryStream before returning, and the calendar sync methods all share the "calendarSync" route
 * segment.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using MimeKit;
using Newtonsoft.Json;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Rest;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Crafty;
using LorleRix.DomainEntity.Crafty.Icons;
using LorleRix.DomainEntity.Crafty.Scripting;
using LorleRix.DomainEntity.Crafty.Settings;
using LorleRix.DomainEntity.Journal;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Recurrences;
using LorleRix.DomainEntity.Synchronization;
using LorleRix.DomainEntity.Tagging;

namespace LorleRix.Backend
{
    public abstract partial class OnlineBackendBase : RestBackend<IOnlineBackend>, IOnlineBackend
    {
        public async Task<SubscriptionCheckResult> CheckSubscription(SubscriptionType subscriptionType, CancellationToken? cancellationToken = null)
        {
            // The request runs inside an ExtensionContext for a fixed API version. The context is
            // disposed only after the awaited request finishes, because the await sits inside the
            // using block.
            using (new ExtensionContext(ExtensionContext.ApiVersion20171201))
            {
                return await RestRequest<SubscriptionCheckResult>(HttpMethod.Post, $"/subscription/{subscriptionType}", addMimeTypeHeader: RestContentType.Xrm, jsonRequest: null, cancellationToken: cancellationToken);
            }
        }

        public async Task<string> FormatPhoneNumber(string phoneNumber, string countryCode, CancellationToken? cancellationToken = null)
        {
            // The pattern matches only a plus sign at the very start, so a plus elsewhere in the
            // string is kept.
            Regex matchPlusInFront = new Regex(@"^\+");

            string par;
            if (phoneNumber.StartsWith("00"))
            {
                par = matchPlusInFront.Replace(phoneNumber, string.Empty);
            }
            else if (phoneNumber.StartsWith("0"))
            {
                // A local number gets the country code prepended and then loses a leading plus.
                // For example, countryCode "+49" and "0301234" become "+490301234" and then
                // "490301234".
                par = matchPlusInFront.Replace($"{countryCode}{phoneNumber}", string.Empty);
            }
            else
            {
                // Numbers starting with any other digit or a plus go to the server unchanged.
                par = phoneNumber;
            }

            // The country code is sent alongside the prepared number, so the server also receives
            // it for the numbers left unchanged.
            JsonFormatPhoneRequest data = new JsonFormatPhoneRequest { CountryCode = countryCode, Number = par };

            PhoneNumberFormatType result =
                await RestRequest<PhoneNumberFormatType>(HttpMethod.Post, $"/lib/formatPhoneNumber", addMimeTypeHeader: RestContentType.Xrm, jsonRequest: data, cancellationToken: cancellationToken);

            // Only the formatted number string is returned, and the rest of the
            // PhoneNumberFormatType result is dropped.
            return result.Number;
        }

        public async Task<JournalEntries> GetDataObjectJournal(ObjectTypeName objectTypeName, GUID guid, int page = 1, int entriesPerPage = 100, CancellationToken? cancellationToken = null)
        {
            EnsureAtLeastApiVersion20180301();

            // Paging goes in the query string. With the defaults, the request asks for page 1 with
            // 100 entries per page.
            string method = $"/web/dataObjects/{objectTypeName}/{guid}/journal" +
                            $"?page={page}&entriesPerPage={entriesPerPage}";

            return await RestRequest<JournalEntries>(HttpMethod.Get, method, cancellationToken: cancellationToken);
        }

        public async Task<UserTagList> GetAllUserTags(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            EnsureAtLeastApiVersion20180625();

            return await RestRequest<UserTagList>(HttpMethod.Get, $"/web/userTags", cachedEtag: cachedEtag, cancellationToken: cancellationToken);
        }

        public async Task<SmartTagList> GetDataObjectSmartTags(ObjectTypeName objectTypeName, GUID gguid, SmartTagType? type = null, string source = null, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            EnsureAtLeastApiVersion20181201();

            // The smart tag filter string from GetSmartTagParameters is appended directly after
            // the path, with no separator added here.
            string parameters = GetSmartTagParameters(type, source, false, null);

            return await RestRequest<SmartTagList>(HttpMethod.Get, $"/web/dataObjects/{objectTypeName}/{gguid}/smartTags" + parameters, cachedEtag: cachedEtag, cancellationToken: cancellationToken);
        }

        public async Task<StreamWithETag> GetSmartTagIcon(string iconId, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            EnsureAtLeastApiVersion20181201();

            return await RestRequest(HttpMethod.Get, $"/web/smartTagIcons/{iconId}", cachedEtag: cachedEtag, cancellationToken: cancellationToken);
        }

        public async Task<CraftyAppsJson> GetCraftyApps(IEnumerable<string> whitelistedApps, IEnumerable<TargetClient> targetClients, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            EnsureAtLeastApiVersion20190214();

            // The whitelist is joined with commas before URL encoding, so the commas travel
            // encoded inside a single c9whitelist value.
            string whitelisted = $"c9whitelist={WebUtility.UrlEncode(string.Join(",", whitelistedApps))}";

            // Each target client becomes a "target=" pair followed by "&", and the last character
            // is removed at the end. For example, clients A and B give "target=A&target=B", while
            // no clients give an empty string.
            string targets = targetClients.Aggregate(new StringBuilder(), (builder, client) => builder.Append(
                    $"target={WebUtility.UrlEncode(client.ToString())}&"), sb => sb.Length > 0 ? sb.Remove(sb.Length - 1, 1).ToString() : "");

            string parameters = $"{whitelisted}&{targets}";

            return await RestRequest<CraftyAppsJson>(HttpMethod.Get, $"/data/graph/craftyApps?{parameters}", cachedEtag: cachedEtag, cancellationToken: cancellationToken);
        }

        public async Task<CraftyAppsVersion> GetCraftyAppsVersion(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            EnsureAtLeastApiVersion20190404();

            return await RestRequest<CraftyAppsVersion>(HttpMethod.Get, $"/data/graph/craftyAppsVersion", cachedEtag: cachedEtag, cancellationToken: cancellationToken);
        }

        public async Task<StreamWithETag> GetCraftyIcon(CraftyIconReference iconReference, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            EnsureAtLeastApiVersion20190214();

            StreamWithETag package = await RestRequest(HttpMethod.Get, $"/craftyicon?hash={iconReference.Source.Hash}", cachedEtag: cachedEtag, cancellationToken: cancellationToken);

            // The MemoryStream is not disposed here because the returned StreamWithETag takes it
            // over.
            MemoryStream responseStream = new MemoryStream();
            // The downloaded package stream, the MIME reader and the parsed message are all
            // disposed once the icon part has been copied out.
            using (package.Stream)
            using (MimeReader reader = new MimeReader(package.Stream))
            using (MimeMessage root = reader.ParseMessage())
            {
                MimeEntity iconEntity = root.FindIconEntity(iconReference);
                // If FindIconEntity returns null, nothing is written and the caller gets an empty
                // stream with the package's ETag.
                iconEntity?.WriteTo(responseStream);
            }

            // The position is rewound so that the caller reads the icon from its first byte.
            responseStream.Position = 0;

            return new StreamWithETag(responseStream, package.ETag);
        }

        public async Task<CraftyIconPackage> GetCraftyIconPackage(IEnumerable<CraftyIconReference> iconReferences, CancellationToken? cancellationToken = null)
        {
            EnsureAtLeastApiVersion20190214();

            // The bulk request posts the icon references as a JSON array. The response package is
            // disposed at the end of the using block.
            using (StreamWithETag package = await RestRequest(HttpMethod.Post, $"/craftyiconbulk", jsonRequest: iconReferences, cancellationToken: cancellationToken))
            {
                MemoryStream responseStream = new MemoryStream();
                // The content is copied into memory before the using block disposes the package,
                // so the CraftyIconPackage never reads from a disposed stream.
                await package.Stream.CopyToAsync(responseStream);
                responseStream.Position = 0;

                return new CraftyIconPackage(responseStream);
            }
        }

        public async Task<CraftyScriptBundle> GetCraftyScriptBundle(string scriptBundleRef, string scriptBundleHash, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            EnsureAtLeastApiVersion20181201();

            // Only scriptBundleRef goes into the URL, and the cached ETag is forwarded for
            // conditional fetching.
            return await RestRequest<CraftyScriptBundle>(HttpMethod.Get, $"/data/graph/craftyScriptBundle/{scriptBundleRef}", cachedEtag: cachedEtag, cancellationToken: cancellationToken);
        }

        public async Task<CraftyAppSettingSchemas> GetCraftyAppSettingSchemas(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            EnsureAtLeastApiVersion20181201();

            return await RestRequest<CraftyAppSettingSchemas>(HttpMethod.Get, $"/data/appSettingsSchemas", cachedEtag: cachedEtag, cancellationToken: cancellationToken);
        }

        public async Task<CraftyAppSettingValues> GetEffectiveCraftyAppSettings(string appId, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            EnsureAtLeastApiVersion20190214();

            return await RestRequest<CraftyAppSettingValues>(HttpMethod.Get, $"/data/effectiveAppSetting/{appId}", cachedEtag: cachedEtag, cancellationToken: cancellationToken);
        }

        public async Task<CraftyAppSettingValues> GetCraftyAppSettings(string appId, CraftyAppSettingScope scope, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            EnsureAtLeastApiVersion20190214();

            // The scope goes into the path through AsUrlPath, so the effective settings and the
            // per-scope settings use separate routes.
            return await RestRequest<CraftyAppSettingValues>(HttpMethod.Get, $"/data/appSetting/{appId}/{scope.AsUrlPath()}", cachedEtag: cachedEtag, cancellationToken: cancellationToken);
        }

        public async Task ExtendCraftyAppSettings(string appId, CraftyAppSettingScope scope, CraftyAppSettingValues values, IReadOnlyCollection<string> propertiesToRemove = null, CancellationToken? cancellationToken = null)
        {
            EnsureAtLeastApiVersion20190214();

            // Null arguments are replaced with empty values, so the posted payload always carries
            // both the values and propertiesToRemove properties.
            var data = new
            {
                values = values ?? CraftyAppSettingValues.Empty,
                propertiesToRemove = propertiesToRemove ?? Array.Empty<string>()
            };

            await RestRequest(HttpMethod.Post, $"/data/appSettingExtend/{appId}/{scope.AsUrlPath()}", jsonRequest: data, cancellationToken: cancellationToken);
        }

        public async Task<StreamWithETag> GetApiContentPackage(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            EnsureAtLeastApiVersion20190214();

            // The API content package and widget packages come back as raw streams with ETags,
            // with no parsing here.
            return await RestRequest(HttpMethod.Get, $"/html5/api", cachedEtag: cachedEtag, cancellationToken: cancellationToken);
        }

        public async Task<StreamWithETag> GetWidgetContentPackage(string appId, string widgetId, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            EnsureAtLeastApiVersion20190214();

            return await RestRequest(HttpMethod.Get, $"/html5/apps/{appId}/widgets/{widgetId}", cachedEtag: cachedEtag, cancellationToken: cancellationToken);
        }

        public async Task<ISyncConfiguration> InitializeSynchronization(ISyncId syncId, SyncType type = SyncType.Bidirectional, CancellationToken? cancellationToken = null)
        {
            EnsureAtLeastApiVersion20180426();

            // Every sync method in this class uses the same "calendarSync" route segment.
            const string method = "calendarSync";
            // The enum name is lowercased, so SyncType.Bidirectional is sent as "bidirectional".
            // During initialization the sync id travels in the body as calendarId rather than in
            // the query string.
            var request = new
            {
                scope = "event",
                entityDisplayNamesLocalized = true,
                defaultEntityDisplayNameLocalized = true,
                syncType = type.ToString().ToLowerInvariant(),
                calendarId = syncId.ToString()
            };

            SyncConfiguration result =
                await RestRequest<SyncConfiguration>(HttpMethod.Post, $"/data/sync/{method}/initialize", jsonRequest: request, cancellationToken: cancellationToken);

            return result;
        }

        public async Task UploadChangesForSynchronization(ISyncId syncId, IEnumerable<SyncChangeBase> changes, CancellationToken? cancellationToken = null)
        {
            EnsureAtLeastApiVersion20180426();

            const string method = "calendarSync";

            // After initialization, the upload, operations and acknowledgement calls identify the
            // sync through the calendarId query parameter, taken from syncId's string form.
            await RestRequest(HttpMethod.Post, $"/data/sync/{method}/upload?calendarId={syncId}", jsonRequest: changes, cancellationToken: cancellationToken);
        }

        public async Task<SyncOperationSet> RequestActionsFromSynchronization(ISyncId syncId, int pageNumber = 1, CancellationToken? cancellationToken = null)
        {
            EnsureAtLeastApiVersion20180426();

            const string method = "calendarSync";

            SyncOperationSet result =
                await RestRequest<SyncOperationSet>(HttpMethod.Get, $"/data/sync/{method}/operations?calendarId={syncId}&pageNumber={pageNumber}", cancellationToken: cancellationToken);

            return result;
        }

        public async Task<SyncOperationSet> RequestCounterActionsFromSynchronization(ISyncId syncId, int pageNumber = 1, CancellationToken? cancellationToken = null)
        {
            // The counter operation endpoints have a higher minimum API version than the plain
            // operation endpoints.
            EnsureAtLeastApiVersion20181201();

            const string method = "calendarSync";

            SyncOperationSet result =
                await RestRequest<SyncOperationSet>(HttpMethod.Get, $"/data/sync/{method}/counterOperations?calendarId={syncId}&pageNumber={pageNumber}", cancellationToken: cancellationToken);

        return result;
        }
    
        public async Task AcknowledgeActionsToSynchronization(ISyncId syncId, IEnumerable<SyncResult> results, CancellationToken? cancellationToken = null)
        {
            EnsureAtLeastApiVersion20180426();

            const string method = "calendarSync";

            // The results are posted as a JSON array to the ack route, which is separate from the
            // countersAck route used for counter operations.
            await RestRequest(HttpMethod.Post, $"/data/sync/{method}/ack?calendarId={syncId}", jsonRequest: results, cancellationToken: cancellationToken);
        }

        public async Task AcknowledgeCounterActionsToSynchronization(ISyncId syncId, IEnumerable<SyncResult> results, CancellationToken? cancellationToken = null)
        {
            EnsureAtLeastApiVersion20181201();

            const string method = "calendarSync";

            await RestRequest(HttpMethod.Post, $"/data/sync/{method}/countersAck?calendarId={syncId}", jsonRequest: results, cancellationToken: cancellationToken);
        }

        public async Task<GUID> CreateRecurrentEvent(ObjectTypeName objectTypeName, IDataObject referenceEvent, IReadOnlyCollection<string> tags, IReadOnlyCollection<LinkObject> links, CancellationToken? cancellationToken = null)
        {
            EnsureAtLeastApiVersion20181106();

            // The reference event is sent together with its tags and links in one body. The
            // returned GUID is whatever the server reports for the created event.
            object data = new
            {
                referenceEvent = referenceEvent,
                tags = tags,
                links = links,
            };

            return await RestRequest<GUID>(HttpMethod.Post, $"/web/dataObjects/{objectTypeName}/recurrentEventCreate", jsonRequest: data, cancellationToken: cancellationToken);
        }

        public async Task<GUID> UpdateRecurrentEvent(ObjectTypeName objectTypeName, GUID periodGuid, IDataObject referenceEvent, IReadOnlyCollection<string> tagsToAssign, IReadOnlyCollection<string> tagsToUnassign, IReadOnlyCollection<LinkObject> linksToAssign, IReadOnlyCollection<LinkObject> linksToUnassign, RecurrentEventUpdateType updateType, CancellationToken? cancellationToken = null)
        {
            const int maxMinorVersion = 7; // deactivated too new machines who had the wrong fieldset specified (NAV-8982)
            // The choice depends only on the minor part of ApiVersion. A minor version below 7
            // selects the path with the update type segment and the higher minimum API check, and
            // any other value selects the plain path.
            bool useNewVersion = VersionReader.MinorVersion(ApiVersion) < maxMinorVersion;
            if (useNewVersion)
            {
                EnsureAtLeastApiVersion20181127();
            }
            else
            {
                EnsureAtLeastApiVersion20181106();
            }

            // For example, the result is ".../recurrentEventUpdate/{updateType path}/{periodGuid}"
            // when useNewVersion is true. Otherwise it is ".../recurrentEventUpdate/{periodGuid}".
            string versionPath = useNewVersion
                ? $"{updateType.AsUrlPath()}/"
                : "";

            // The anonymous object uses the parameter names as JSON property names, so renaming
            // these parameters changes the payload.
            object data = new
            {
                referenceEvent,
                tagsToAssign,
                tagsToUnassign,
                linksToAssign,
                linksToUnassign
            };

            return await RestRequest<GUID>(HttpMethod.Post, $"/web/dataObjects/{objectTypeName}/recurrentEventUpdate/{versionPath}{periodGuid}", jsonRequest: data, cancellationToken: cancellationToken);
        }

        public async Task DeleteRecurrentEvent(ObjectTypeName objectTypeName, GUID periodGuid, CancellationToken? cancellationToken = null)
        {
            EnsureAtLeastApiVersion20180925();

            await RestRequest(HttpMethod.Delete, $"/web/dataObjects/{objectTypeName}/recurrentEvent/{periodGuid}", cancellationToken: cancellationToken);
        }

        public async Task<GroupedValueList> GetAggregatedDataObjects(ObjectTypeName objectTypeName, FieldName aggregationFieldName, GroupedValueAggregation aggregation, FieldName groupByFieldName, DomainEntity.Query.Query query = null, bool excludePrivateForeignRecords = false, CancellationToken? cancellationToken = null)
        {
            EnsureAtLeastApiVersion20181201();

            // This string begins with "&" because the URL always contains "?_etagfilter=0" first.
            string skipPrivate = excludePrivateForeignRecords
                ? "&excludePrivateForeignRecords=1"
                : "";

            // Without a group-by field, the URL ends at the aggregation name, for example
            // ".../aggregate/amount/sum?_etagfilter=0".
            string groupByField = groupByFieldName != null
                ? $"/{groupByFieldName}"
                : "";

            // The aggregation enum is lowercased into the path. A null query sends no body,
            // because query?.AsPayloadObject() yields null.
            return await RestRequest<GroupedValueList>(HttpMethod.Post, $"/web/dataObjects/{objectTypeName}/aggregate/{aggregationFieldName}/{aggregation.ToString().ToLowerInvariant()}{groupByField}?_etagfilter=0" + skipPrivate, jsonRequest: query?.AsPayloadObject(), cancellationToken: cancellationToken);
        }

        public async Task<GroupedValueList> GetAggregatedDataObjects(ObjectTypeName objectTypeName, FieldName aggregationFieldName, GroupedValueAggregation aggregation, IReadOnlyCollection<IQueryFilter> groupFilters, DomainEntity.Query.Query query = null, bool excludePrivateForeignRecords = false, CancellationToken? cancellationToken = null)
        {
            // The group filters are combined into a single AND group. An empty collection adds no
            // items to the group.
            QueryFilterGroup queryFilterGroup = QueryFilterFactory.And;
            foreach (IQueryFilter filter in groupFilters)
            {
                queryFilterGroup.AddItem(filter);
            }

            // The result of Clone() on the given query, or on a new empty Query when none is
            // given, is combined with the AND group.
            DomainEntity.Query.Query fullQuery = (query ?? new DomainEntity.Query.Query()).Clone().And(queryFilterGroup);

            // Casting null to FieldName selects the overload that takes a group-by field, since a
            // bare null would match both overloads. The grouping then comes from the filters
            // inside the query instead of a field in the path.
            return await GetAggregatedDataObjects(objectTypeName, aggregationFieldName, aggregation, (FieldName)null, fullQuery, excludePrivateForeignRecords, cancellationToken);
        }
    }
}
