/*
 * Wraps each metadata lookup of CombinedBackend in a small object that carries its inputs in
 * fields and runs the fetch later through a single async method. Every such method dereferences
 * backend and passes cachedEtag and cancellationToken to a GetAsync call on a repository member,
 * awaiting and returning the result unchanged. Callers must therefore fill the fields before
 * invoking the method, since nothing is checked or copied in advance. Three fetches also pass
 * arguments to their repository member, and these are read from fields only at call time, so
 * changing a field before the call changes the request.
 */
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
        private sealed partial class ResourcesWithForeignAccessFetch
        {
            /// <summary>
            /// foreignEditPermissionsForObjectType picks which ResourcesWithForeignAccess query is
            /// built, and it is read only when this method runs. The resulting permission-owner
            /// list is returned exactly as GetAsync produces it.
            /// </summary>
            public async System.Threading.Tasks.Task<PermissionOwnerList<ResourceObject>> GetResourcesWithForeignAccessAsync()
            {
                return await this.backend._metadataLoaderRepository.ResourcesWithForeignAccess(this.foreignEditPermissionsForObjectType).GetAsync(this.cachedEtag, this.cancellationToken);
            }
        }
        /// <summary>
        /// Holds the inputs for one deferred general-settings fetch. The backend reference, cached
        /// tag and cancellation must all be assigned before GetGeneralSettingsAsync runs, since the method reads them
        /// only at call time.
        /// </summary>
        private sealed class GeneralSettingsFetch
        {
            public CombinedBackend backend;
            public string cachedEtag;
            /// <summary>
            /// The value, null included, is forwarded as is to GetAsync, and what a null token
            /// means is decided by that repository call.
            /// </summary>
            public System.Nullable<System.Threading.CancellationToken> cancellationToken;
            public GeneralSettingsFetch()
            {
            }

            internal async System.Threading.Tasks.Task<GeneralSettingsObject> GetGeneralSettingsAsync()
            {
                return await this.backend._metadataLoaderRepository.GeneralSettings.GetAsync(this.cachedEtag, this.cancellationToken);
            }
        }
        /// <summary>
        /// Same shape as GeneralSettingsFetch for dossier settings: fields first, then GetDossierSettingsAsync.
        /// </summary>
        private sealed class DossierSettingsFetch
        {
            public CombinedBackend backend; 
            public string cachedEtag; 
            public System.Nullable<System.Threading.CancellationToken> cancellationToken; 
            public DossierSettingsFetch()
            {
            }

            internal async System.Threading.Tasks.Task<DossierSettingsObject> GetDossierSettingsAsync()
            {
                return await this.backend._metadataLoaderRepository.DossierSettings.GetAsync(this.cachedEtag, this.cancellationToken);
            }
        }
        /// <summary>
        /// Uses the same fill-then-call pattern for SmartSearchSettings, with one GetAsync call per
        /// invocation and no result kept in this object.
        /// </summary>
        private sealed class SmartSearchSettingsFetch
        {
            public CombinedBackend backend; 
            public string cachedEtag; 
            public System.Nullable<System.Threading.CancellationToken> cancellationToken; 
            public SmartSearchSettingsFetch()
            {
            }

            internal async System.Threading.Tasks.Task<SmartSearchSettingsObject> GetSmartSearchSettingsAsync()
            {
                return await this.backend._metadataLoaderRepository.SmartSearchSettings.GetAsync(this.cachedEtag, this.cancellationToken);
            }
        }
        /// <summary>
        /// Currency settings variant: backend must be set, or GetCurrencySettingsAsync throws when
        /// it dereferences it.
        /// </summary>
        private sealed class CurrencySettingsFetch
        {
            public CombinedBackend backend; 
            public string cachedEtag; 
            public System.Nullable<System.Threading.CancellationToken> cancellationToken; 
            public CurrencySettingsFetch()
            {
            }

            internal async System.Threading.Tasks.Task<CurrencySettingsObject> GetCurrencySettingsAsync()
            {
                return await this.backend._metadataLoaderRepository.CurrencySettings.GetAsync(this.cachedEtag, this.cancellationToken);
            }
        }
        /// <summary>
        /// Country settings variant, identical in shape to CurrencySettingsFetch apart from the
        /// repository member it reads.
        /// </summary>
        private sealed class CountrySettingsFetch
        {
            public CombinedBackend backend; 
            public string cachedEtag; 
            public System.Nullable<System.Threading.CancellationToken> cancellationToken; 
            public CountrySettingsFetch()
            {
            }

            internal async System.Threading.Tasks.Task<CountrySettingsObject> GetCountrySettingsAsync()
            {
                return await this.backend._metadataLoaderRepository.CountrySettings.GetAsync(this.cachedEtag, this.cancellationToken);
            }
        }
        private sealed class ServerPropertiesFetch
        {
            public CombinedBackend backend; 
            /// <summary>
            /// Stored as a reference and handed to ServerProperties only when
            /// GetServerPropertiesAsync runs, not when this field is assigned.
            /// </summary>
            public System.Collections.Generic.IEnumerable<string> propertyGroups; 
            public string cachedEtag; 
            public System.Nullable<System.Threading.CancellationToken> cancellationToken; 
            public ServerPropertiesFetch()
            {
            }

            /// <summary>
            /// Builds the ServerProperties query from propertyGroups and then fetches it with the
            /// cached tag. Calling twice issues two lookups using whatever field values are current
            /// each time.
            /// </summary>
            internal async System.Threading.Tasks.Task<ServerProperties> GetServerPropertiesAsync()
            {
                return await this.backend._metadataLoaderRepository.ServerProperties(this.propertyGroups).GetAsync(this.cachedEtag, this.cancellationToken);
            }
        }
        /// <summary>
        /// Server version variant: no query argument, only the cached tag and optional token reach
        /// GetAsync.
        /// </summary>
        private sealed class ServerVersionFetch
        {
            public CombinedBackend backend; 
            public string cachedEtag; 
            public System.Nullable<System.Threading.CancellationToken> cancellationToken; 
            public ServerVersionFetch()
            {
            }

            internal async System.Threading.Tasks.Task<ServerVersionInformation> GetServerVersionAsync()
            {
                return await this.backend._metadataLoaderRepository.ServerVersion.GetAsync(this.cachedEtag, this.cancellationToken);
            }
        }
        /// <summary>
        /// Server languages variant, returning the supported-language list from the metadata
        /// repository.
        /// </summary>
        private sealed class ServerLanguagesFetch
        {
            public CombinedBackend backend; 
            public string cachedEtag; 
            public System.Nullable<System.Threading.CancellationToken> cancellationToken; 
            public ServerLanguagesFetch()
            {
            }

            internal async System.Threading.Tasks.Task<ServerSupportedLanguageList> GetServerLanguagesAsync()
            {
                return await this.backend._metadataLoaderRepository.ServerLanguages.GetAsync(this.cachedEtag, this.cancellationToken);
            }
        }
        private sealed class PublicHolidaysFetch
        {
            public CombinedBackend backend; 
            /// <summary>
            /// startInterval and endInterval go to PublicHolidays as given. No check here orders
            /// them or compares their time parts.
            /// </summary>
            public System.DateTime startInterval; 
            public System.DateTime endInterval; 
            public string cachedEtag; 
            public System.Nullable<System.Threading.CancellationToken> cancellationToken; 
            public PublicHolidaysFetch()
            {
            }

            internal async System.Threading.Tasks.Task<PublicHolidayCollection> GetPublicHolidaysAsync()
            {
                // The interval is bound into the query at call time, so reusing one instance with
                // new bounds, such as 1 to 31 January and then February, yields separate requests.
                return await this.backend._metadataLoaderRepository.PublicHolidays(this.startInterval, this.endInterval).GetAsync(this.cachedEtag, this.cancellationToken);
            }
        }
        private sealed partial class UserTagsFetch
        {
            /// <summary>
            /// These fields must be assigned before GetUserTagsAsync, as with the settings fetches.
            /// </summary>
            public CombinedBackend backend; 
            public string cachedEtag; 
            public System.Nullable<System.Threading.CancellationToken> cancellationToken; 
            public UserTagsFetch()
            {
            }

            /// <summary>
            /// Unlike the other fetches here, reads UserTags from _loaderRepository rather than
            /// _metadataLoaderRepository, so it depends on that field of CombinedBackend being set.
            /// </summary>
            internal async System.Threading.Tasks.Task<UserTagList> GetUserTagsAsync()
            {
                return await this.backend._loaderRepository.UserTags.GetAsync(this.cachedEtag, this.cancellationToken);
            }
        }
    }
}
