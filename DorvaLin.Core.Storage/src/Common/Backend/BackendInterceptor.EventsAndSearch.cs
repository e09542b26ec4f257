using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Storage;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Crafty.Settings;
using LorleRix.DomainEntity.Recurrences;
using LorleRix.DomainEntity.Tagging;

namespace DorvaLin.Core.Storage.Common.Backend
{
    public abstract partial class BackendInterceptor : IBackend
    {
        #region IXrmBackend Implementation
               #region ICommonBackend

        /// <summary>
        /// Searches the smart tags asynchronous.
        /// </summary>
        /// <returns>The smart tags asynchronous.</returns>
        /// <param name="type">Type.</param>
        /// <param name="value">Value.</param>
        /// <param name="source">Source.</param>
        /// <param name="category">Category.</param>
        /// <param name="any">Any.</param>
        /// <param name="page">Page.</param>
        /// <param name="entriesPerPage">Entries per page.</param>
        /// <param name="includeDeactivated">If set to <c>true</c> include deactivated.</param>
        /// <param name="includeStatusFields">If set to <c>true</c> include status fields.</param>
        public async Task<SmartTagList> SearchSmartTagsAsync(SmartTagType? type, string value, string source, string category, string any, int? page = null, int? entriesPerPage = null, bool includeDeactivated = false, bool includeStatusFields = false, CancellationToken? cancellationToken = null)
        {
            // The online check runs before the backend call, so a call it stops never reaches the
            // backend. Because this method is async, anything CheckOnlineStatus throws is stored
            // in the returned task rather than thrown at the call site, so callers see it only
            // when they await. The same holds for every method in this region.
            CheckOnlineStatus();
            // This forwards through IBackend to SearchSmartTags, not SearchSmartTagsAsync. The
            // interface member has a different name from this wrapper, so a rename on either side
            // must be matched by hand. The nullable token is passed on as given, so null reaches
            // the backend unchanged.
            return await ((IBackend)_onlineBackend).SearchSmartTags(type, value, source, category, any, page, entriesPerPage, includeDeactivated, includeStatusFields, cancellationToken);
        }

        /// <summary>
        /// Updates the recurrent event asynchronous.
        /// </summary>
        /// <returns>The recurrent event asynchronous.</returns>
        /// <param name="objectTypeName">Object type name.</param>
        /// <param name="periodGuid">Period GUID.</param>
        /// <param name="referenceEvent">Reference event.</param>
        /// <param name="tagsToAssign">Tags to assign.</param>
        /// <param name="tagsToUnassign">Tags to unassign.</param>
        /// <param name="linksToAssign">Links to assign.</param>
        /// <param name="linksToUnassign">Links to unassign.</param>
        /// <param name="updateType">Update type.</param>
        public async Task<GUID> UpdateRecurrentEventAsync(ObjectTypeName objectTypeName, GUID periodGuid, IDataObject referenceEvent, IReadOnlyCollection<string> tagsToAssign, IReadOnlyCollection<string> tagsToUnassign, IReadOnlyCollection<LinkObject> linksToAssign, IReadOnlyCollection<LinkObject> linksToUnassign, RecurrentEventUpdateType updateType, CancellationToken? cancellationToken = null)
        {
            // This wrapper is named UpdateRecurrentEventAsync, but it forwards to
            // UpdateRecurrentEvent on IBackend.
            CheckOnlineStatus();
            // The four assign and unassign collections are passed as given. Empty or null
            // collections are handled, or not, by the backend alone.
            return await ((IBackend)_onlineBackend).UpdateRecurrentEvent(objectTypeName, periodGuid, referenceEvent, tagsToAssign, tagsToUnassign, linksToAssign, linksToUnassign, updateType, cancellationToken);
        }

        /// <summary>
        /// Sets the event registration state.
        /// </summary>
        /// <returns>The event registration state.</returns>
        /// <param name="registrationGuid">Registration GUID.</param>
        /// <param name="registrationState">Registration state.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        public async Task SetEventRegistrationState(GUID registrationGuid, string registrationState, CancellationToken? cancellationToken = null)
        {
            // The registration state is a free string here. It is not checked before forwarding.
            CheckOnlineStatus();
            await ((IBackend)_onlineBackend).SetEventRegistrationState(registrationGuid, registrationState, cancellationToken);
        }

        /// <summary>
        /// Uvzs the company name search.
        /// </summary>
        /// <returns>The company name search.</returns>
        /// <param name="companyNameQuery">Company name query.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        public async Task<DataObjectList> UvzCompanyNameSearch(string companyNameQuery, CancellationToken? cancellationToken = null)
        {
            // The query string is forwarded as is. A null or empty query is not handled here.
            CheckOnlineStatus();
            return await ((IBackend)_onlineBackend).UvzCompanyNameSearch(companyNameQuery, cancellationToken);
        }
        #endregion
        #endregion
    }
}
