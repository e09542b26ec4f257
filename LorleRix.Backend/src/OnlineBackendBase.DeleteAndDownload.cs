/*
 * Carries out the online backend's delete, download, duplicate and lookup operations. Each one
 * builds a REST call object and passes it to RunCallWithResultAsync or RunCallWithoutResultAsync
 * from the base class. Several methods first read a flag from ServerFeatureSet. Depending on the
 * flag, they either throw NotSupportedOnBackendException or pick a different call, so one public
 * method adapts to what the connected server supports. Methods that take an ICrossPlatformFile
 * hand it to their call as the place the downloaded content goes.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Storage ;
using LorleRix.Backend.Exceptions ;
using LorleRix.Backend.Rest.Calls ;
using LorleRix.Backend.Rest.Calls.Crafty.Settings ;
using LorleRix.Backend.Rest.Calls.DocumentEdit ;
using LorleRix.Backend.Rest.Calls.Recurrences ;
using LorleRix.DomainEntity ;
using LorleRix.DomainEntity.Crafty.Settings ;

namespace LorleRix.Backend
{
    public abstract partial class OnlineBackendBase :
        Rest.RestBackend<IOnlineBackend>,
        IOnlineBackend
    {
        public async Task DeleteDataObjectAsync(DataObjectTag dataObject)
        {
            // Only the tag's type name and GGUID are sent. The call's result is awaited but not
            // returned, and no cancellation token is passed.
            var deleteObjectCall = new DeleteDataObjectRestCall(dataObject.ObjectTypeName, dataObject.GGUID);
            await this.RunCallWithResultAsync(deleteObjectCall) ;
        }

        public async Task DeleteLinkObjectAsync(LinkObject link , CancellationToken? cancellationToken = null)
        {
            // The call is told whether the server supports link deletion with roles, so the
            // request it builds can depend on that server capability.
            var call = new DeleteLinkObjectRestCall(link, this.ServerFeatureSet.LinkDeletionWithRoles.IsAvailable);
            await this.RunCallWithoutResultAsync(call, cancellationToken);
        }

        public async Task DeleteRecurrentEventAsync(ObjectTypeName objectTypeName , GUID periodGuid , CancellationToken? cancellationToken = null)
        {
            // Stops before any request is sent when the server lacks the recurrence endpoints, so
            // callers must be ready for NotSupportedOnBackendException.
            if (!this.ServerFeatureSet.RecurrenceEndpoints.IsAvailable)
                throw new NotSupportedOnBackendException();

            var call = new DeleteRecurrentEventRestCall(objectTypeName, periodGuid);
            await this.RunCallWithoutResultAsync(call, cancellationToken);
        }

        // DiscardDocumentEdit

        public async Task DiscardDocumentEditAsync(GUID documentGuid, CancellationToken? cancellationToken = null)
        {
            var call = new DiscardDocumentEditRestCall(documentGuid);
            await this.RunCallWithoutResultAsync(call, cancellationToken);
        }

        public async Task GetDataObjectImageAsync( ObjectTypeName objectTypeName , GUID guid , ICrossPlatformFile outputFile , int? maxWidth , int? maxHeight , CancellationToken? cancellationToken = null )
        {
            // The nullable size limits are passed through unchanged, and the call receives
            // outputFile as the target for the image data.
            var call = new GetDataObjectImageRestCall(objectTypeName , guid , outputFile , maxWidth , maxHeight );
            await this.RunCallWithResultAsync(call ,cancellationToken);
        }

        // DownloadArchivedDocumentPdf

        public async Task DownloadArchivedDocumentPdfAsync(GUID gguid, ICrossPlatformFile outputFile, CancellationToken? cancellationToken)
        {
            // An archived document PDF is fetched as the file of a Document data object, through
            // the shared DownloadDataObjectFile helper.
            await this.DownloadDataObjectFile(ObjectTypeNames.Document, gguid, outputFile, cancellationToken);
        }

        public async Task GetEmailAttachmentAsync( GUID guid , string id , ICrossPlatformFile outputFile , CancellationToken? cancellationToken = null )
        {
            var call = new GetEmailAttachmentRestCall(guid , id , outputFile);
            await this.RunCallWithResultAsync(call, cancellationToken);
        }

        public async Task<IDataObject> DuplicateDataObjectAsync(ObjectTypeName objectTypeName, GUID guid, bool copyLinks, bool copyPermissions, CancellationToken? cancellationToken = null)
        {
            // The server flag, not the caller, decides IncludeSyncRecordPermissions. copyLinks and
            // copyPermissions are always passed as given.
            bool includeSyncRecordPermissions = this.ServerFeatureSet.DuplicateEndpointSupportsIncludePermissionsParameters.IsAvailable;

            var call = new DuplicateDataObjectRestCall(objectTypeName, guid, copyLinks, copyPermissions)
            {
                IncludeSyncRecordPermissions = includeSyncRecordPermissions
            };

            return await this.RunCallWithResultAsync(call, cancellationToken);
        }

        public async Task ExtendCraftyAppSettingValuesAsync(string appId, CraftyAppSettingScope scope, CraftyAppSettingValues values, IReadOnlyCollection<string> propertiesToRemove, CancellationToken? cancellationToken = null)
        {
            // Same capability gate as for recurrences: without the Crafty app settings endpoints,
            // the extend request is never sent.
            if (!this.ServerFeatureSet.CraftyAppSettingsEndpoints.IsAvailable)
                throw new NotSupportedOnBackendException();

            await this.RunCallWithoutResultAsync(new ExtendCraftyAppSettingValuesRestCall(appId, scope, values, propertiesToRemove), cancellationToken);
        }

        public async Task<string> FormatPhoneNumberAsync(string phoneNumber, string countryCode, CancellationToken? cancellationToken = null)
        {
            if (!this.ServerFeatureSet.FormatPhoneNumberEndpoint.IsAvailable)
                throw new NotSupportedOnBackendException();

            var call = new FormatPhoneNumberRestCall(phoneNumber, countryCode);
            // Returns the string produced by the call, after the FormatPhoneNumberEndpoint check
            // above.
            return await this.RunCallWithResultAsync(call, cancellationToken);
        }

        public async Task<AutoNumber> GetAutoNumberAsync(ObjectTypeName sourceObjectTypeName, FieldName fieldName, CancellationToken? cancellationToken = null)
        {
            var call = new GetAutoNumberRestCall(sourceObjectTypeName, fieldName);
            return await this.RunCallWithResultAsync(call, cancellationToken);
        }

        public async Task GenerateReportAsync(string dataObjectGuid, string templateGuid, ICrossPlatformFile outputFile, bool requestDocumentGuids, bool requestMetadata, bool requestContent, IReadOnlyCollection<FieldName> requestedFields, CancellationToken? cancellationToken = null)
        {
            // Servers with export options get the richer call. Otherwise requestDocumentGuids,
            // requestMetadata, requestContent and requestedFields are ignored, and only the data
            // object, template and output file are sent.
            if (this.ServerFeatureSet.ReportEndpointSupportsExportOptions.IsAvailable)
            {
                var callWithExportOptions = new GenerateReportWithExportOptionsRestCall(dataObjectGuid, templateGuid, outputFile, requestDocumentGuids, requestMetadata, requestContent, requestedFields);
                await this.RunCallWithResultAsync(callWithExportOptions, cancellationToken);
            }
            else
            {
                var call = new GenerateReportRestCall(dataObjectGuid, templateGuid, outputFile);
                await this.RunCallWithResultAsync(call, cancellationToken);
            }

            // Runs after either branch, once the call has filled outputFile, so that the file's
            // extension matches its content type.
            await StorageExtensions.MatchExtensionToContentType(outputFile);
        }
    }
}
