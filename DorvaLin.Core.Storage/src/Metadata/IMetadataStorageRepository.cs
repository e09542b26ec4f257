using System.Collections.Generic;
using System.Threading.Tasks;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Crafty;
using LorleRix.DomainEntity.Crafty.Scripting;
using LorleRix.DomainEntity.Crafty.Settings;
using LorleRix.DomainEntity.Description;
using LorleRix.DomainEntity.Property;
using LorleRix.DomainEntity.Schema;
using LorleRix.DomainEntity.Settings;

namespace DorvaLin.Core.Storage.Metadata
{
    /// <summary>
    /// Stores and caches metadata in an isolated way.
    /// You can always request the latest version of the metadata from the server.
    /// </summary>
    public interface IMetadataStorageRepository
    {
        /// <summary>
        /// <see cref="CurrentUserObject"/>
        /// </summary>
        IMetadataStorage<CurrentUserObject> GetUserSelf();

        /// <summary>
        /// <see cref="UserObject"/>
        /// </summary>
        IMetadataStorage<PermissionOwnerList<UserObject>> GetUsers();

        /// <summary>
        /// Gets the users 
        /// including the users with access by the object types provided <see cref="foreignAccessObjectTypeNames"/>
        /// </summary>
        IMetadataStorage<PermissionOwnerList<UserObject>> GetUsersWithForeignAccess(IEnumerable<ObjectTypeName> foreignAccessObjectTypeNames);

        /// <summary>
        /// <see cref="GroupObject"/>
        /// </summary>
        IMetadataStorage<PermissionOwnerList<GroupObject>> GetGroups();

        /// <summary>
        /// Gets the groups 
        /// including the groups with access by the object types provided <see cref="foreignAccessObjectTypeNames"/>
        /// </summary>
        IMetadataStorage<PermissionOwnerList<GroupObject>> GetGroupsWithForeignAccess(IEnumerable<ObjectTypeName> foreignAccessObjectTypeNames);

        /// <summary>
        /// <see cref="ResourceObject"/>
        /// </summary>
        IMetadataStorage<PermissionOwnerList<ResourceObject>> GetResources();

        /// <summary>
        /// Gets the resources
        /// including the resources with access by the object types provided <see cref="foreignAccessObjectTypeNames"/>
        /// </summary>
        IMetadataStorage<PermissionOwnerList<ResourceObject>> GetResourcesWithForeignAccess(IEnumerable<ObjectTypeName> foreignAccessObjectTypeNames);

        /// <summary>
        /// <see cref="Schema"/>
        /// </summary>
        IMetadataStorage<Schema> GetSchema(ObjectTypeName objectTypeName);

        /// <summary>
        /// <see cref="DataObjectDescription"/>
        /// </summary>
        IMetadataStorage<DataObjectDescription> GetDescription(ObjectTypeName objectTypeName);

        /// <summary>
        /// Gets all requested <see cref="ObjectTypeMetadataCollection"/>
        /// </summary>
        IMetadataStorage<ObjectTypeMetadataCollection> GetMetadata(IEnumerable<ObjectTypeName> objectTypeNames);

        /// <summary>
        /// <see cref="AddressFieldRelationList"/>
        /// </summary>
        IMetadataStorage<AddressFieldRelationList> GetAddressFieldRelations();

        /// <summary>
        /// <see cref="LorleRix.DomainEntity.SyncInfo"/>
        /// </summary>
        IMetadataStorage<SyncInfo> GetSyncInfo(ObjectTypeName objectTypeName);

        /// <summary>
        /// <see cref="LorleRix.DomainEntity.TagList"/>
        /// </summary>
        IMetadataStorage<TagList> GetTags();

        /// <summary>
        /// <see cref="LorleRix.DomainEntity.ServerVersionInformation"/>
        /// </summary>
        IMetadataStorage<ServerVersionInformation> GetServerVersion();

        /// <summary>
        /// <see cref="LorleRix.DomainEntity.ServerSupportedLanguageList"/>
        /// </summary>
        IMetadataStorage<ServerSupportedLanguageList> GetServerLanguages();

        /// <summary>
        /// <see cref="GeneralSettingsObject"/>
        /// </summary>
        IMetadataStorage<GeneralSettingsObject> GetGeneralSettings();

        /// <summary>
        /// <see cref="DossierSettingsObject"/>
        /// </summary>
        IMetadataStorage<DossierSettingsObject> GetDossierSettings();

        /// <summary>
        /// <see cref="SmartSearchSettingsObject"/>
        /// </summary>
        IMetadataStorage<SmartSearchSettingsObject> GetSmartSearchSettings();

        /// <summary>
        /// <see cref="CurrencySettingsObject"/>
        /// </summary>
        IMetadataStorage<CurrencySettingsObject> GetCurrencySettings();

        /// <summary>
        /// <see cref="CountrySettingsObject"/>
        /// </summary>
        IMetadataStorage<CountrySettingsObject> GetCountrySettings();

        /// <summary>
        /// <see cref="ServerProperties"/>
        /// </summary>
        IMetadataStorage<ServerProperties> GetServerProperties(IEnumerable<string> propertyGroups);

        /// <summary>
        /// <see cref="PublicHolidayCollection"/>
        /// </summary>
        IMetadataStorage<PublicHolidayCollection> GetPublicHolidays(System.DateTime? start = null, System.DateTime? end = null);

        /// <summary>
        /// <see cref="LorleRix.DomainEntity.Crafty.AppsJson"/>
        /// </summary>
        IMetadataStorage<AppsJson> GetApps();

        /// <summary>
        /// <see cref="CraftyScriptBundle"/>
        /// </summary>
        IMetadataStorage<CraftyScriptBundle> GetCraftyScriptBundle(string scriptBundleRef);

        /// <summary>
        /// <see cref="LorleRix.DomainEntity.Crafty.Settings.CraftyAppSettingSchemas"/>
        /// </summary>
        IMetadataStorage<CraftyAppSettingSchemas> GetCraftyAppSettingSchemas();

        /// <summary>
        /// <see cref="LorleRix.DomainEntity.Crafty.Settings.CraftyAppSettingValues"/>
        /// </summary>
        IMetadataStorage<CraftyAppSettingValues> GetEffectiveCraftyAppSettings(string appId);
    }

    /// <summary>
    /// Each metadata kind carries an etag, which lets callers compare a stored copy with the server
    /// before downloading again.
    /// </summary>
    public interface IMetadataStorage<TMetadata>
        where TMetadata : class, IETagObject
    {
        /// <summary>
        /// Loads the etag of the underlying metadata.
        /// If the metadata wasn't loaded, null will be returned.
        /// </summary>
        Task<string> LoadEtagAsync();

        /// <summary>
        /// Loads the metadata type.
        /// If the metadata wasn't loaded, null will be returned.
        /// </summary>
        Task<TMetadata> LoadAsync();

        /// <summary>
        /// Stores the metadata type.
        /// </summary>
        Task StoreAsync(TMetadata metadata);

        /// <summary>
        /// Removes the metadata from the database.
        /// </summary>
        Task RemoveAsync();
    }
}
