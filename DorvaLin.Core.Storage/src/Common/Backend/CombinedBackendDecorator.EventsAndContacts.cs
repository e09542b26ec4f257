using VelreRa.Storage;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LorleRix;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Recurrences;

namespace DorvaLin.Core.Storage.Common.Backend
{
    public abstract partial class CombinedBackendDecorator : LorleRix.Backend.IBackend, LorleRix.Backend.ICommonBackend, LorleRix.Backend.IMetadataBackend
    {
        #region <Calendar and Notes>

        /// <summary>
        /// Updates an existing event.
        /// </summary>
        /// <param name="tagsToAssign">Calendar tags which shall be assigned to the event</param>
        /// <param name="tagsToUnassign">Calendar tags which shall be unassigned to the event</param>
        /// <param name="linksToAssign">Links which shall be assigned to the event</param>
        /// <param name="linksToUnassign">Links which shall be unassigned to the event</param>
        /// <returns>Returns the identifier of the event.</returns>
        public async Task<GUID> UpdateRecurrentEvent(
            ObjectTypeName objectTypeName,
            GUID periodGuid, IDataObject referenceEvent,
            IReadOnlyCollection<string> tagsToAssign,
            IReadOnlyCollection<string> tagsToUnassign,
            IReadOnlyCollection<LinkObject> linksToAssign,
            IReadOnlyCollection<LinkObject> linksToUnassign,
            RecurrentEventUpdateType updateType,
            CancellationToken? cancellationToken = null)
        {
            // Pure pass-through: every argument, including updateType and the nullable
            // cancellation token, goes to the combined backend unchanged. The decorator adds no
            // validation, so empty or null tag and link collections are handled, or rejected, by
            // the inner backend.
            return await this.CombinedBackend.UpdateRecurrentEvent(
                objectTypeName,
                periodGuid,
                referenceEvent,
                tagsToAssign,
                tagsToUnassign,
                linksToAssign,
                linksToUnassign,
                updateType,
                cancellationToken);
        }


        /// <summary>
        /// Deletes an existing recurrent event.
        /// </summary>
        public async Task DeleteRecurrentEvent(ObjectTypeName objectTypeName, GUID periodGuid, CancellationToken? cancellationToken = null)
        {
            // Deletion is forwarded as is. Any exception from the combined backend reaches the
            // caller through the awaited task rather than being caught here.
            await this.CombinedBackend.DeleteRecurrentEvent(objectTypeName, periodGuid, cancellationToken);
        }

        /// <summary>
        /// Downloads an attachment of an email.
        /// </summary>
        /// <param name="guid">GUID of the email</param>
        /// <param name="id">Identifier of the attachment</param>
        /// <param name="outputFile">The output file</param>
        /// <param name="cancellationToken">Cancellation token</param>
        public async Task DownloadEmailAttachment(GUID guid, string id, ICrossPlatformFile outputFile, CancellationToken? cancellationToken = null)
        {
            // Bound through ICommonBackend for the same reason as DownloadDocument, so the
            // interface member is the one invoked.
            await ((LorleRix.Backend.ICommonBackend)this.CombinedBackend).DownloadEmailAttachment(guid, id, outputFile, cancellationToken);
        }
        #endregion </Documents>
        #region <EmailDistributionList>

        #region <Single Add Methods>
        /// <summary>
        /// Adds addresses to a distribution list
        /// </summary>
        public async Task AddAddressToDistributionList(GUID distributionListGuid, IEnumerable<GUID> addressGuids)
        {
            // The sequence is passed on without being enumerated here. A lazily evaluated sequence
            // is therefore evaluated by the combined backend, possibly more than once.
            await this.CombinedBackend.AddAddressToDistributionList(distributionListGuid, addressGuids);
        }
        #endregion




        /// <summary>
        /// Delete a single address from a distribution list in the backend
        /// </summary>
        public async Task DeleteAddressFromDistributionList(GUID distributionListGuid, GUID addressGuid)
        {
            // Removes exactly one address per call. To remove several, this has to be called once
            // per address GUID.
            await this.CombinedBackend.DeleteAddressFromDistributionList(distributionListGuid, addressGuid);
        }

        #endregion </EmailDistributionList>

        #region <Tickets>

        /// <summary>
        /// Calculates the hotline times of a ticket.
        /// </summary>
        public async Task<LorleRix.DomainEntity.IDataObject> CalculateTicketHotlineTimes(DateTime startDate, string priority, GUID serviceAgreementGuid, CancellationToken? cancellationToken = null)
        {
            // The returned data object comes straight from the combined backend; this decorator
            // does not copy or adjust the calculated times.
            return await this.CombinedBackend.CalculateTicketHotlineTimes(startDate, priority, serviceAgreementGuid, cancellationToken);
        }

        #endregion </Tickets>


        #region DoaBackend

        /// <summary>
        /// Commits a duplicated and modified data object
        /// </summary>
        /// <param name="dataObject">The duplicated and modified data object</param>
        /// <returns>The tag of the saved data object</returns>
        public async Task<DataObjectTag> CommitDuplicatedDataObject(IDataObject dataObject, CancellationToken? cancellationToken = null)
        {
            // The tag returned identifies the saved object as reported by the combined backend,
            // and is passed back untouched.
            return await this.CombinedBackend.CommitDuplicatedDataObject(dataObject, cancellationToken);
        }

        /// <summary>
        /// Creates a recurrent event based on the given reference event which has to have a valid recurrence informations.
        /// </summary>
        /// <param name="objectTypeName">Object type name</param>
        /// <param name="referenceEvent">Reference event holding all necessary data to create the events of the recurrence.</param>
        /// <param name="tags">Calendar tags for the event</param>
        /// <param name="links">Links for the event</param>
        /// <returns>Returns the identifier of the created event.</returns>
        public async Task<LorleRix.DomainEntity.GUID> CreateRecurrentEvent(
            ObjectTypeName objectTypeName,
            IDataObject referenceEvent,
            IReadOnlyCollection<string> tags,
            IReadOnlyCollection<LinkObject> links,
            CancellationToken? cancellationToken = null)
        {
            // The reference event must already carry valid recurrence information. This method
            // forwards it without checking, so invalid recurrence data fails inside the combined
            // backend.
            return await this.CombinedBackend.CreateRecurrentEvent(
                objectTypeName,
                referenceEvent,
                tags,
                links,
                cancellationToken);
        }
        #endregion DoaBackend
        #region <Contact person account assignment>

        /// <summary>
        /// Activates all contact persons of the given company.
        /// Returns list of GUIDs for failed records, if any.
        /// </summary>
        /// <param name="companyGuid">GUID of company related to each failed contact person.</param>
        /// <param name="cancellationToken">Optional cancellation token.</param>
        /// <returns>Returns instance of <see cref="LorleRix.DomainEntity.FailedGuidList" />.</returns>
        public async Task<FailedGuidList> ActivateContactPersons(GUID companyGuid, CancellationToken? cancellationToken = null)
        {
            // A non-empty FailedGuidList does not raise an exception. Callers must inspect the
            // returned list to detect contact persons that were not activated.
            return await this.CombinedBackend.ActivateContactPersons(companyGuid, cancellationToken);
        }


        /// <summary>
        /// Deactivates all contact persons of the given company.
        /// Returns list of GUIDs for failed records, if any.
        /// </summary>
        /// <param name="companyGuid">GUID of company related to each failed contact person.</param>
        /// <param name="cancellationToken">Optional cancellation token.</param>
        /// <returns>Returns instance of <see cref="LorleRix.DomainEntity.FailedGuidList" />.</returns>
        public async Task<FailedGuidList> DeactivateContactPersons(GUID companyGuid, CancellationToken? cancellationToken = null)
        {
            // As with activation, partial failure is reported only through the returned
            // FailedGuidList, not by throwing.
            return await this.CombinedBackend.DeactivateContactPersons(companyGuid, cancellationToken);
        }
        #endregion </Contact person account assignment>





    }
}
