/*
 * Implements the common and metadata parts of the backend contract by handing each call to
 * CombinedBackend with the same arguments, in the same order, and adds no logic, caching or state
 * of its own. Some methods return the inner task unchanged, while others await it and return its
 * result. The difference only shows when CombinedBackend throws before it produces a task: the
 * non-async methods let that exception escape at the call, and the async ones place it inside the
 * returned task. Default values declared here are the ones CombinedBackend receives, because every
 * argument is passed on explicitly.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Data;
using VelreRa.Storage;
using LorleRix.Backend;
using LorleRix.Backend.Rest;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Settings;
using LorleRix.DomainEntity.Tagging;
using Query = LorleRix.DomainEntity.Query.Query;

#endregion

namespace DorvaLin.Core.Storage.Common.Backend
{
    /// <summary>
    ///     Use this if you want to combine Multiple Backends into One backend, e.g. Online / Offband
    /// </summary>
    public abstract partial class CombinedBackendDecorator : IBackend
    {
        #region ICommonBackend

        /// <summary>
        /// maxWidth and maxHeight stay null unless the caller sets them, and they are forwarded as
        /// null; this method applies no size limit itself.
        /// </summary>
        public Task DownloadDataObjectImage(ObjectTypeName objectTypeName, GUID guid, ICrossPlatformFile outputFile,
                                            int? maxWidth = null, int? maxHeight = null,
                                            CancellationToken? cancellationToken = null)
        {
            return CombinedBackend.DownloadDataObjectImage(objectTypeName, guid, outputFile, maxWidth, maxHeight, cancellationToken);
        }

        /// <summary>
        /// The inner task is returned without awaiting, so an exception CombinedBackend throws
        /// while starting the call, including one from CombinedBackend being null, reaches the
        /// caller at the call itself rather than at the await.
        /// </summary>
        public Task CreateLink(LinkObject linkToCreate, CancellationToken? cancellationToken = null)
        {
            return CombinedBackend.CreateLink(linkToCreate, cancellationToken);
        }

        /// <summary>
        /// Same forwarding shape as CreateLink; the link object is passed on without any check
        /// here.
        /// </summary>
        public Task DeleteLink(LinkObject linkToDelete, CancellationToken? cancellationToken = null)
        {
            return CombinedBackend.DeleteLink(linkToDelete, cancellationToken);
        }

        /// <summary>
        /// Awaiting here means an early exception from CombinedBackend arrives as a faulted task;
        /// the list comes back exactly as CombinedBackend returns it, with no filtering or copying
        /// in this method.
        /// </summary>
        public async Task<LinkObjectList> GetLinks(ObjectTypeName sourceObjectTypeName, GUID sourceGuid, ObjectTypeName targetObjectTypeName,
                                                   LinkQueryDescription linkQueryDescription,
                                                   CancellationToken? cancellationToken = null)
        {
            return await CombinedBackend.GetLinks(sourceObjectTypeName, sourceGuid, targetObjectTypeName, linkQueryDescription, cancellationToken);
        }

        /// <summary>
        /// Both collections go to CombinedBackend in a single call; this method checks neither for
        /// null nor for emptiness, so those cases are left to CombinedBackend.
        /// </summary>
        public Task SaveLinks(IReadOnlyCollection<LinkObject> linksToCreate, IReadOnlyCollection<LinkObject> linksToDelete,
                              CancellationToken? cancellationToken = null)
        {
            return CombinedBackend.SaveLinks(linksToCreate, linksToDelete, cancellationToken);
        }

        /// <summary>
        /// cachedEtag defaults to null and is forwarded unchanged; any comparison against it
        /// happens in CombinedBackend.
        /// </summary>
        public async Task<ServerVersionInformation> GetServerVersionInformation(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return await CombinedBackend.GetServerVersionInformation(cachedEtag, cancellationToken);
        }

        /// <summary>
        /// Unlike most members here, this takes no cancellation token, so a report-template request
        /// cannot be cancelled through this decorator.
        /// </summary>
        public async Task<ReportTemplateList> GetReportTemplates(ObjectTypeName objectTypeName)
        {
            return await CombinedBackend.GetReportTemplates(objectTypeName);
        }

        public async Task<ServerSupportedLanguageList> GetServerSupportedLanguages(string cachedEtag = null,
                                                                                   CancellationToken? cancellationToken = null)
        {
            return await CombinedBackend.GetServerSupportedLanguages(cachedEtag, cancellationToken);
        }

        /// <summary>
        /// The defaults reach CombinedBackend as given: GenerateReport("a", "b", file) forwards
        /// requestDocumentGuids false, requestMetadata true, requestContent true, requestedFields
        /// null and cancellationToken null.
        /// </summary>
        public async Task GenerateReport(string dataObjectGuid, string templateGuid, ICrossPlatformFile outputFile,
                                         bool requestDocumentGuids = false, bool requestMetadata = true, bool requestContent = true,
                                         IReadOnlyCollection<FieldName> requestedFields = null,
                                         CancellationToken? cancellationToken = null)
        {
            await CombinedBackend.GenerateReport(dataObjectGuid, templateGuid, outputFile, requestDocumentGuids, requestMetadata,
                                            requestContent, requestedFields, cancellationToken);
        }

        #endregion

        #region IMetadataBackend

        /// <summary>
        /// The settings getters return the inner task directly, so a synchronous throw from
        /// CombinedBackend surfaces at the call rather than when the task is awaited.
        /// </summary>
        public Task<SmartSearchSettingsObject> GetSmartSearchSettings(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return CombinedBackend.GetSmartSearchSettings(cachedEtag, cancellationToken);
        }

        /// <summary>
        /// cachedEtag and the token pass through untouched; no settings object is stored on this
        /// decorator.
        /// </summary>
        public Task<CurrencySettingsObject> GetCurrencySettings(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return CombinedBackend.GetCurrencySettings(cachedEtag, cancellationToken);
        }

        public Task<CountrySettingsObject> GetCountrySettings(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return CombinedBackend.GetCountrySettings(cachedEtag, cancellationToken);
        }

        /// <summary>
        /// The parent type and GUID and the dependent type are forwarded as they are; this method
        /// does not check that they belong together.
        /// </summary>
        public async Task<IDataObjectList> GetDependentDataObjects(ObjectTypeName parentObjectTypeName, GUID parentGuid,
                                                                   ObjectTypeName dependentDataObjectTypeName,
                                                                   CancellationToken? cancellationToken = null)
        {
            return await CombinedBackend.GetDependentDataObjects(parentObjectTypeName, parentGuid, dependentDataObjectTypeName,
                                                            cancellationToken);
        }

        /// <summary>
        /// parentETag is forwarded without inspection, so any concurrency check tied to it belongs
        /// to CombinedBackend.
        /// </summary>
        public async Task SaveDependentDataObjects(ObjectTypeName parentObjectTypeName, GUID parentGuid, string parentETag,
                                                   ObjectTypeName dependentDataObjectTypeName, IDataObjectList dependentObjects,
                                                   CancellationToken? cancellationToken = null)
        {
            await CombinedBackend.SaveDependentDataObjects(parentObjectTypeName, parentGuid, parentETag, dependentDataObjectTypeName,
                                                      dependentObjects, cancellationToken);
        }

        /// <summary>
        /// This method neither opens nor disposes a stream from streamProvider; it only hands the
        /// provider and the extension on and returns the GUID CombinedBackend yields.
        /// </summary>
        public async Task<GUID> UploadFile(IStreamProvider streamProvider, string fileExtension,
                                           CancellationToken? cancellationToken = null)
        {
            return await CombinedBackend.UploadFile(streamProvider, fileExtension, cancellationToken);
        }

        /// <summary>
        /// A call with no arguments forwards searchTerm "", query null, page 1 and entriesPerPage
        /// 100, so the paging defaults are fixed here and not by CombinedBackend.
        /// </summary>
        public async Task<IDataObjectList> GetAvailableProducts(string searchTerm = "", Query query = null, int page = 1, int entriesPerPage = 100,
                                                                CancellationToken? cancellationToken = null)
        {
            return await CombinedBackend.GetAvailableProducts(searchTerm, query, page, entriesPerPage, cancellationToken);
        }

        /// <summary>
        /// Paging defaults to page 1 with 100 entries, and null smartTags, query or fields are
        /// passed on as null rather than as empty collections.
        /// </summary>
        public async Task<DataObjectList> GetAddressesForDistributionListAsync(GUID distributionListGuid, string searchTerm = null,
                                                                               IReadOnlyCollection<SmartTag> smartTags = null,
                                                                               Query query = null, int page = 1, int entriesPerPage = 100,
                                                                               IReadOnlyCollection<FieldName> fields = null,
                                                                               CancellationToken? cancellationToken = null)
        {
            return await CombinedBackend.GetAddressesForDistributionListAsync(distributionListGuid, searchTerm, smartTags, query, page,
                                                                         entriesPerPage, fields, cancellationToken);
        }

        /// <summary>
        /// Same parameter set as the method above, keyed by an address GUID instead of a
        /// distribution-list GUID, and forwarded in the same order.
        /// </summary>
        public async Task<DataObjectList> GetDistributionListsForAddressAsync(GUID addressGuid, string searchTerm = null,
                                                                              IReadOnlyCollection<SmartTag> smartTags = null, Query query = null,
                                                                              int page = 1, int entriesPerPage = 100,
                                                                              IReadOnlyCollection<FieldName> fields = null,
                                                                              CancellationToken? cancellationToken = null)
        {
            return await CombinedBackend.GetDistributionListsForAddressAsync(addressGuid, searchTerm, smartTags, query, page, entriesPerPage,
                                                                        fields, cancellationToken);
        }

        /// <summary>
        /// Has no owning GUID; searchTerm, smartTags, query, paging and fields reach
        /// CombinedBackend in the declared order.
        /// </summary>
        public async Task<DataObjectList> GetAllDistributionListsAsync(string searchTerm = null, IReadOnlyCollection<SmartTag> smartTags = null,
                                                                       Query query = null, int page = 1, int entriesPerPage = 100,
                                                                       IReadOnlyCollection<FieldName> fields = null,
                                                                       CancellationToken? cancellationToken = null)
        {
            return await CombinedBackend.GetAllDistributionListsAsync(searchTerm, smartTags, query, page, entriesPerPage, fields,
                                                                 cancellationToken);
        }

        /// <summary>
        /// Because of params, a call with no address GUIDs forwards an empty array, not null. This
        /// member takes no cancellation token.
        /// </summary>
        public async Task AddAddressToDistributionList(GUID distributionListGuid, params GUID[] addressGuids)
        {
            await CombinedBackend.AddAddressToDistributionList(distributionListGuid, addressGuids);
        }

        /// <summary>
        /// objectTypeName and guid are forwarded as a pair; their combination is not checked here.
        /// </summary>
        public async Task<IDataObjectList> GetSurveyTemplates(ObjectTypeName objectTypeName, GUID guid,
                                                              CancellationToken? cancellationToken = null)
        {
            return await CombinedBackend.GetSurveyTemplates(objectTypeName, guid, cancellationToken);
        }

        /// <summary>
        /// Returns the inner task directly, so an early exception from CombinedBackend surfaces at
        /// the call.
        /// </summary>
        public Task CreateSurvey(GUID dataObjectGuid, GUID surveyTemplateGuid, CancellationToken? cancellationToken = null)
        {
            return CombinedBackend.CreateSurvey(dataObjectGuid, surveyTemplateGuid, cancellationToken);
        }

        /// <summary>
        /// GetEmail and GetEmailBody take the same argument but call separate CombinedBackend
        /// members; the BinaryResponse is returned as received.
        /// </summary>
        public async Task<BinaryResponse> GetEmail(GUID emailGguid, CancellationToken? cancellationToken = null)
        {
            return await CombinedBackend.GetEmail(emailGguid, cancellationToken);
        }

        public async Task<BinaryResponse> GetEmailBody(GUID emailGguid, CancellationToken? cancellationToken = null)
        {
            return await CombinedBackend.GetEmailBody(emailGguid, cancellationToken);
        }

        /// <summary>
        /// Forwards the email GUID and returns the attachment info list exactly as CombinedBackend
        /// gives it.
        /// </summary>
        public async Task<DataObjectFileInfoList> GetEmailAttachmentInformation(GUID guid, CancellationToken? cancellationToken = null)
        {
            return await CombinedBackend.GetEmailAttachmentInformation(guid, cancellationToken);
        }

        /// <summary>
        /// The positions list, newValue and changedField are passed on unaltered; this method does
        /// no recalculation itself and returns whatever list CombinedBackend produces.
        /// </summary>
        public async Task<IDataObjectList> RecalculateOpportunityPositions(IDataObjectList opportunityPositions, decimal newValue,
                                                                           FieldName changedField, GUID addressGuid,
                                                                           CancellationToken? cancellationToken = null)
        {
            return await CombinedBackend.RecalculateOpportunityPositions(opportunityPositions, newValue, changedField, addressGuid,
                                                                    cancellationToken);
        }

        /// <summary>
        /// Takes no arguments and no cancellation token, so this lookup cannot be cancelled from
        /// here.
        /// </summary>
        public async Task<LoginInformationObject> GetLastLoginInformation()
        {
            return await CombinedBackend.GetLastLoginInformation();
        }

        /// <summary>
        /// Overload resolution on the fourth argument chooses between grouping by a single
        /// FieldName here and grouping by a collection of IQueryFilter in the next overload; each
        /// calls the matching CombinedBackend overload.
        /// </summary>
        public async Task<GroupedValueList> GetAggregatedDataObjects(ObjectTypeName objectTypeName, FieldName aggregationFieldName, GroupedValueAggregation aggregation, FieldName groupByFieldName, Query query = null, bool excludePrivateForeignRecords = false, CancellationToken? cancellationToken = null)
        {
            return await CombinedBackend.GetAggregatedDataObjects(objectTypeName, aggregationFieldName, aggregation, groupByFieldName, query, excludePrivateForeignRecords, cancellationToken);
        }

        /// <summary>
        /// groupFilters is forwarded as given; excludePrivateForeignRecords defaults to false in
        /// both overloads.
        /// </summary>
        public async Task<GroupedValueList> GetAggregatedDataObjects(ObjectTypeName objectTypeName, FieldName aggregationFieldName, GroupedValueAggregation aggregation, IReadOnlyCollection<IQueryFilter> groupFilters, Query query = null, bool excludePrivateForeignRecords = false, CancellationToken? cancellationToken = null)
        {
            return await CombinedBackend.GetAggregatedDataObjects(objectTypeName, aggregationFieldName, aggregation, groupFilters, query, excludePrivateForeignRecords, cancellationToken);
        }

        /// <summary>
        /// In this overload linkQueryDescriptions has no default and must be supplied, while the
        /// filter-based overload below defaults it to null.
        /// </summary>
        public async Task<GroupedValueList> GetAggregatedLinkedDataObjects(ObjectTypeName objectTypeName, FieldName aggregationFieldName, GroupedValueAggregation aggregation, FieldName groupByFieldName, ObjectTypeName linkedToType, GUID linkedToGguid, IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions, Query query = null, bool excludePrivateForeignRecords = false, CancellationToken? cancellationToken = null)
        {
            return await CombinedBackend.GetAggregatedLinkedDataObjects(objectTypeName, aggregationFieldName, aggregation, groupByFieldName, linkedToType, linkedToGguid, linkQueryDescriptions, query, excludePrivateForeignRecords, cancellationToken);
        }

        /// <summary>
        /// Calls without linkQueryDescriptions forward null for it, along with null query, false
        /// for excludePrivateForeignRecords and a null token.
        /// </summary>
        public async Task<GroupedValueList> GetAggregatedLinkedDataObjects(ObjectTypeName objectTypeName, FieldName aggregationFieldName, GroupedValueAggregation aggregation, IReadOnlyCollection<IQueryFilter> groupFilters, ObjectTypeName linkedToType, GUID linkedToGguid, IReadOnlyCollection<LinkQueryDescription> linkQueryDescriptions = null, Query query = null, bool excludePrivateForeignRecords = false, CancellationToken? cancellationToken = null)
        {
            return await CombinedBackend.GetAggregatedLinkedDataObjects(objectTypeName, aggregationFieldName, aggregation, groupFilters, linkedToType, linkedToGguid, linkQueryDescriptions, query, excludePrivateForeignRecords, cancellationToken);
        }

        /// <summary>
        /// Returns the inner task without awaiting; cachedEtag defaults to null.
        /// </summary>
        public Task<AddressFieldRelationList> GetAddressFieldRelations(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return CombinedBackend.GetAddressFieldRelations(cachedEtag, cancellationToken);
        }

        public Task<GeneralSettingsObject> GetGeneralSettings(string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return CombinedBackend.GetGeneralSettings(cachedEtag, cancellationToken);
        }

        /// <summary>
        /// includePlusInfo comes first and defaults to false, so a positional string argument
        /// cannot be taken as cachedEtag by mistake; all three values are forwarded in the same
        /// order.
        /// </summary>
        public Task<DossierSettingsObject> GetDossierSettings(bool includePlusInfo = false, string cachedEtag = null, CancellationToken? cancellationToken = null)
        {
            return CombinedBackend.GetDossierSettings(includePlusInfo, cachedEtag, cancellationToken);
        }

        #endregion
    }
}
