using System;
using System.Collections.Generic;
using LorleRix;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Property;
using LorleRix.DomainEntity.Settings;
using LorleRix.DomainEntity.Tagging;

namespace DorvaLin.Core.Storage.Common.Backend
{
    public partial class CombinedBackend : BackendInterceptor
    {
        private sealed partial class zg
        {
            public async System.Threading.Tasks.Task<PermissionOwnerList<ResourceObject>> ForeignWorkFlowMetadataRepository()
            {
                // The permission filter is read when the call runs, so changing the field after
                // setup but before the call changes which resources are requested.
                return await this.evr._metadataLoaderRepository.ResourcesWithForeignAccess(this.foreignEditPermissionsForObjectType).GetAsync(this.cachedEtag, this.cancellationToken);
            }
        }
        /// <summary>
        /// Holds the inputs for one deferred general-settings fetch. The backend reference, cached
        /// tag and cancellation must all be assigned before evu runs, since the method reads them
        /// only at call time.
        /// </summary>
        private sealed class zh
        {
            public CombinedBackend evt;
            public string cachedEtag;
            /// <summary>
            /// Nullable so that a caller without a cancellation can pass none; the value is handed
            /// to GetAsync as is.
            /// </summary>
            public System.Nullable<System.Threading.CancellationToken> cancellationToken;
            public zh()
            {
            }

            /// <summary>
            /// Awaits the repository call and returns its result, so any exception or cancellation
            /// from GetAsync surfaces to whoever awaits this task.
            /// </summary>
            internal async System.Threading.Tasks.Task<GeneralSettingsObject> evu()
            {
                return await this.evt._metadataLoaderRepository.GeneralSettings.GetAsync(this.cachedEtag, this.cancellationToken);
            }
        }
        /// <summary>
        /// Same shape as zh for dossier settings: fields first, then evw.
        /// </summary>
        private sealed class zi
        {
            public CombinedBackend evv; 
            public string cachedEtag; 
            public System.Nullable<System.Threading.CancellationToken> cancellationToken; 
            public zi()
            {
            }

            internal async System.Threading.Tasks.Task<DossierSettingsObject> evw()
            {
                return await this.evv._metadataLoaderRepository.DossierSettings.GetAsync(this.cachedEtag, this.cancellationToken);
            }
        }
        /// <summary>
        /// Holds the inputs for a deferred smart-search settings fetch.
        /// </summary>
        private sealed class zj
        {
            public CombinedBackend evx; 
            public string cachedEtag; 
            public System.Nullable<System.Threading.CancellationToken> cancellationToken; 
            public zj()
            {
            }

            internal async System.Threading.Tasks.Task<SmartSearchSettingsObject> evy()
            {
                return await this.evx._metadataLoaderRepository.SmartSearchSettings.GetAsync(this.cachedEtag, this.cancellationToken);
            }
        }
        /// <summary>
        /// Holds the inputs for a deferred currency settings fetch.
        /// </summary>
        private sealed class zk
        {
            public CombinedBackend evz; 
            public string cachedEtag; 
            public System.Nullable<System.Threading.CancellationToken> cancellationToken; 
            public zk()
            {
            }

            internal async System.Threading.Tasks.Task<CurrencySettingsObject> ewa()
            {
                return await this.evz._metadataLoaderRepository.CurrencySettings.GetAsync(this.cachedEtag, this.cancellationToken);
            }
        }
        /// <summary>
        /// Holds the inputs for a deferred country settings fetch.
        /// </summary>
        private sealed class zl
        {
            public CombinedBackend ewb; 
            public string cachedEtag; 
            public System.Nullable<System.Threading.CancellationToken> cancellationToken; 
            public zl()
            {
            }

            internal async System.Threading.Tasks.Task<CountrySettingsObject> ewc()
            {
                return await this.ewb._metadataLoaderRepository.CountrySettings.GetAsync(this.cachedEtag, this.cancellationToken);
            }
        }
        /// <summary>
        /// Holds the inputs for a server-properties fetch; the group list selects which properties
        /// are requested.
        /// </summary>
        private sealed class zm
        {
            public CombinedBackend ewd; 
            /// <summary>
            /// Passed to ServerProperties unchanged; a lazily evaluated sequence is enumerated by
            /// the repository, not here.
            /// </summary>
            public System.Collections.Generic.IEnumerable<string> propertyGroups; 
            public string cachedEtag; 
            public System.Nullable<System.Threading.CancellationToken> cancellationToken; 
            public zm()
            {
            }

            internal async System.Threading.Tasks.Task<ServerProperties> ewe()
            {
                return await this.ewd._metadataLoaderRepository.ServerProperties(this.propertyGroups).GetAsync(this.cachedEtag, this.cancellationToken);
            }
        }
        /// <summary>
        /// Holds the inputs for a deferred server-version fetch.
        /// </summary>
        private sealed class zn
        {
            public CombinedBackend ewf; 
            public string cachedEtag; 
            public System.Nullable<System.Threading.CancellationToken> cancellationToken; 
            public zn()
            {
            }

            internal async System.Threading.Tasks.Task<ServerVersionInformation> ewg()
            {
                return await this.ewf._metadataLoaderRepository.ServerVersion.GetAsync(this.cachedEtag, this.cancellationToken);
            }
        }
        /// <summary>
        /// Holds the inputs for a deferred fetch of the languages the server supports.
        /// </summary>
        private sealed class zo
        {
            public CombinedBackend ewh; 
            public string cachedEtag; 
            public System.Nullable<System.Threading.CancellationToken> cancellationToken; 
            public zo()
            {
            }

            internal async System.Threading.Tasks.Task<ServerSupportedLanguageList> ewi()
            {
                return await this.ewh._metadataLoaderRepository.ServerLanguages.GetAsync(this.cachedEtag, this.cancellationToken);
            }
        }
        /// <summary>
        /// Holds the inputs for a public-holiday fetch over a date interval.
        /// </summary>
        private sealed class zp
        {
            public CombinedBackend ewj; 
            public System.DateTime startInterval; 
            public System.DateTime endInterval; 
            public string cachedEtag; 
            public System.Nullable<System.Threading.CancellationToken> cancellationToken; 
            public zp()
            {
            }

            internal async System.Threading.Tasks.Task<PublicHolidayCollection> ewk()
            {
                // Both interval bounds are passed through as given; nothing here checks that the
                // start lies before the end, so an inverted or empty range reaches the repository
                // unchanged.
                return await this.ewj._metadataLoaderRepository.PublicHolidays(this.startInterval, this.endInterval).GetAsync(this.cachedEtag, this.cancellationToken);
            }
        }
        private sealed partial class zq
        {
            /// <summary>
            /// Each fetch carries its own cached tag, so one stale tag affects only this request.
            /// </summary>
            public CombinedBackend ewl; 
            public string cachedEtag; 
            public System.Nullable<System.Threading.CancellationToken> cancellationToken; 
            public zq()
            {
            }

            internal async System.Threading.Tasks.Task<UserTagList> ewm()
            {
                // Unlike the other fetches in this file, user tags come from _loaderRepository
                // rather than _metadataLoaderRepository, so the two repositories must both be set
                // on the owning backend.
                return await this.ewl._loaderRepository.UserTags.GetAsync(this.cachedEtag, this.cancellationToken);
            }
        }
    }
}
