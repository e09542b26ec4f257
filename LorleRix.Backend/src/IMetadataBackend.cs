/*
 * Declares asynchronous reads of server metadata: the current user; users, groups and resources as
 * permission-owner lists; schemas, descriptions and metadata per object type; sync info and tags;
 * version and language data; settings objects; server properties; public holidays; and the Crafty
 * script and app-setting data. Every method takes an optional nullable cancellation token. All but
 * GetSchema and GetDescription also take an optional cachedEtag.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Crafty.Scripting;
using LorleRix.DomainEntity.Crafty.Settings;
using LorleRix.DomainEntity.Description;
using LorleRix.DomainEntity.Property;
using LorleRix.DomainEntity.Schema;
using LorleRix.DomainEntity.Settings;
using LorleRix.DomainEntity.Tagging;

namespace LorleRix.Backend
{
    /// <summary>
    /// Defines operations on backend system metadata.
    /// </summary>
    public interface IMetadataBackend
    {
        Task<CurrentUserObject> GetUserSelf(string cachedEtag = null, CancellationToken? cancellationToken = null);
        
        /// <summary>
        /// The overload below requires its object-type argument, so a call with no arguments, or
        /// with only a cachedEtag string, binds to this overload. Both overloads return
        /// PermissionOwnerList&lt;UserObject&gt;.
        /// </summary>
        Task<PermissionOwnerList<UserObject>> GetUsers(string cachedEtag = null, CancellationToken? cancellationToken = null);

        /// <summary>
        /// GetGroups and GetResources repeat this pair pattern, with one overload that has an
        /// object-type enumerable and one without.
        /// </summary>
        Task<PermissionOwnerList<UserObject>> GetUsers(IEnumerable<ObjectTypeName> foreignEditPermissionsForObjectType, string cachedEtag = null, CancellationToken? cancellationToken = null);

        Task<PermissionOwnerList<GroupObject>> GetGroups(string cachedEtag = null, CancellationToken? cancellationToken = null);

        Task<PermissionOwnerList<GroupObject>> GetGroups(IEnumerable<ObjectTypeName> foreignEditPermissionsForObjectType, string cachedEtag = null, CancellationToken? cancellationToken = null);

        Task<PermissionOwnerList<ResourceObject>> GetResources(string cachedEtag = null, CancellationToken? cancellationToken = null);

        Task<PermissionOwnerList<ResourceObject>> GetResources(IEnumerable<ObjectTypeName> foreignEditPermissionsForObjectType, string cachedEtag = null, CancellationToken? cancellationToken = null);

        Task<Schema> GetSchema(ObjectTypeName objectTypeName, CancellationToken? cancellationToken = null);

        Task<DataObjectDescription> GetDescription(ObjectTypeName objectType, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Takes several object type names as an enumerable, so metadata for many types comes back
        /// in one collection.
        /// </summary>
        Task<ObjectTypeMetadataCollection> GetMetadata(IEnumerable<ObjectTypeName> objectTypeNames, string cachedEtag = null, CancellationToken? cancellationToken = null);

        Task<AddressFieldRelationList> GetAddressFieldRelations(string cachedEtag = null, CancellationToken? cancellationToken = null);

        Task<SyncInfo> GetSyncInfo(ObjectTypeName objectTypeName, string cachedEtag = null, CancellationToken? cancellationToken = null);

        Task<UserTagList> GetAllUserTags(string cachedEtag = null, CancellationToken? cancellationToken = null);

        Task<ServerVersionInformation> GetServerVersionInformation(string cachedEtag = null, CancellationToken? cancellationToken = null);

        Task<ServerSupportedLanguageList> GetServerSupportedLanguages(string cachedEtag = null, CancellationToken? cancellationToken = null);

        Task<GeneralSettingsObject> GetGeneralSettings(string cachedEtag = null, CancellationToken? cancellationToken = null);

        /// <exception cref="System.Net.WebException">If the server is not configured to serve this resource (HTTP 404).</exception>
        Task<DossierSettingsObject> GetDossierSettings(bool includePlusInfo = false, string cachedEtag = null, CancellationToken? cancellationToken = null);

        Task<SmartSearchSettingsObject> GetSmartSearchSettings(string cachedEtag = null, CancellationToken? cancellationToken = null);

        Task<CurrencySettingsObject> GetCurrencySettings(string cachedEtag = null, CancellationToken? cancellationToken = null);

        Task<CountrySettingsObject> GetCountrySettings(string cachedEtag = null, CancellationToken? cancellationToken = null);

        Task<ServerProperties> LoadServerProperties(IEnumerable<String> propertyGroups, string cachedEtag = null, CancellationToken? cancellationToken = null);

        /// <summary>
        /// The holiday interval is passed as two DateTime bounds.
        /// </summary>
        Task<PublicHolidayCollection> GetPublicHolidays(DateTime startInterval, DateTime endInterval, string cachedEtag = null, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Requires both a bundle reference and a bundle hash as strings, in addition to the
        /// optional cached ETag.
        /// </summary>
        Task<CraftyScriptBundle> GetCraftyScriptBundle(string scriptBundleRef, string scriptBundleHash, string cachedEtag = null, CancellationToken? cancellationToken = null);

        Task<CraftyAppSettingSchemas> GetCraftyAppSettingSchemas(string cachedEtag = null, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Requires an appId, so effective settings are requested one app at a time.
        /// </summary>
        Task<CraftyAppSettingValues> GetEffectiveCraftyAppSettings(string appId, string cachedEtag = null, CancellationToken? cancellationToken = null);
    }
}
