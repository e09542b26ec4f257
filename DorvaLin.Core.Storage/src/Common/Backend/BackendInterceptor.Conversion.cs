/*
 * Forwards data-object conversion and contact-person deactivation to the online backend, each only
 * after the online-status check has run, with no offline handling here.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Storage;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Common.Backend
{
    //Necessary Methods are intercepted by this class
    //Method calls are delegated for all methods which dont need offlineness 
    public abstract partial class BackendInterceptor : IBackend, ICommonBackend, IMetadataBackend
    {
        /// <summary>
        /// The result comes entirely from the online backend, and every argument, including a null
        /// cancellation token, is passed through unchanged.
        /// </summary>
        public async Task<DataObjectTag> ConvertDataObject(ObjectTypeName sourceObjectTypeName, GUID sourceGuid,
            ObjectTypeName targetObjectTypeName, CancellationToken? cancellationToken)
        {
            CheckOnlineStatus();
            return await _onlineBackend.ConvertDataObject(sourceObjectTypeName, sourceGuid, targetObjectTypeName,
                cancellationToken);
        }

        /// <summary>
        /// Same order as above: check first, then delegate, returning the online backend's
        /// failed-GUID list as is.
        /// </summary>
        public async Task<FailedGuidList> DeactivateContactPersons(GUID companyGuid, CancellationToken? cancellationToken)
        {
            CheckOnlineStatus();
            return await _onlineBackend.DeactivateContactPersons(companyGuid, cancellationToken);
        }
    }
}
