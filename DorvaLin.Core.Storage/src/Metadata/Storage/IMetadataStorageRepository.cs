/*
 * Gives out one storage per kind of metadata, and each storage loads, stores and removes its value
 * and ETag through IMetadataStorage. Fixed kinds are parameterless getters. Kinds that vary take
 * an object type name, a set of object type names, property groups, a script bundle reference or
 * an app id. Compared with the loader repository, it adds schema, description, Crafty apps and
 * Crafty apps version, and it lacks Crafty definitions.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Crafty;
using LorleRix.DomainEntity.Crafty.Scripting;
using LorleRix.DomainEntity.Crafty.Settings;
using LorleRix.DomainEntity.Description;
using LorleRix.DomainEntity.Property;
using LorleRix.DomainEntity.Schema;
using LorleRix.DomainEntity.Settings;
using LorleRix.DomainEntity.Tagging;

namespace DorvaLin.Core.Storage.Metadata.Storage
{
    public interface IMetadataStorageRepository
    {
        // Object Types
        IMetadataStorage<CurrentUserObject> GetUserSelf();

        // Owners
        IMetadataStorage<PermissionOwnerList<UserObject>> GetUsers();

        /// <summary>
        /// Users storage that takes the object type names for foreign access; the group and
        /// resource variants below follow the same pattern.
        /// </summary>
        IMetadataStorage<PermissionOwnerList<UserObject>> GetUsersWithForeignAccess(IEnumerable<ObjectTypeName> foreignAccessObjectTypeNames);

        IMetadataStorage<PermissionOwnerList<GroupObject>> GetGroups();

        IMetadataStorage<PermissionOwnerList<GroupObject>> GetGroupsWithForeignAccess(IEnumerable<ObjectTypeName> foreignAccessObjectTypeNames);

        IMetadataStorage<PermissionOwnerList<ResourceObject>> GetResources();

        IMetadataStorage<PermissionOwnerList<ResourceObject>> GetResourcesWithForeignAccess(IEnumerable<ObjectTypeName> foreignAccessObjectTypeNames);


        // Schema
        IMetadataStorage<Schema> GetSchema(ObjectTypeName objectTypeName);


        // Description
        IMetadataStorage<DataObjectDescription> GetDescription(ObjectTypeName objectTypeName);


        // Metadata
        IMetadataStorage<ObjectTypeMetadataCollection> GetObjectTypeMetadata(IEnumerable<ObjectTypeName> objectTypeNames);

        /// <summary>
        /// Address field relations are kept as one list with no parameters.
        /// </summary>
        IMetadataStorage<AddressFieldRelationList> GetAddressFieldRelations();

        /// <summary>
        /// One sync info storage per object type name.
        /// </summary>
        IMetadataStorage<SyncInfo> GetSyncInfo(ObjectTypeName objectTypeName);

        IMetadataStorage<UserTagList> GetUserTags();

        IMetadataStorage<ServerVersionInformation> GetServerVersion();

        IMetadataStorage<ServerSupportedLanguageList> GetServerLanguages();

        IMetadataStorage<GeneralSettingsObject> GetGeneralSettings();

        IMetadataStorage<DossierSettingsObject> GetDossierSettings();

        IMetadataStorage<SmartSearchSettingsObject> GetSmartSearchSettings();

        IMetadataStorage<CurrencySettingsObject> GetCurrencySettings();

        IMetadataStorage<CountrySettingsObject> GetCountrySettings();

        /// <summary>
        /// Storage for the server properties of the given property groups.
        /// </summary>
        IMetadataStorage<ServerProperties> GetServerProperties(IEnumerable<string> propertyGroups);

        /// <summary>
        /// Unlike the matching loader, this takes no date interval.
        /// </summary>
        IMetadataStorage<PublicHolidayCollection> GetPublicHolidays();

        IMetadataStorage<CraftyAppsJson> GetCraftyApps();

        IMetadataStorage<CraftyAppsVersion> GetCraftyAppsVersion();

        /// <summary>
        /// Takes only the bundle reference, without the optional hash that the loader accepts.
        /// </summary>
        IMetadataStorage<CraftyScriptBundle> GetCraftyScriptBundle(string scriptBundleRef);

        IMetadataStorage<CraftyAppSettingSchemas> GetCraftyAppSettingSchemas();

        /// <summary>
        /// Effective settings values are stored per app, named by appId.
        /// </summary>
        IMetadataStorage<CraftyAppSettingValues> GetEffectiveCraftyAppSettings(string appId);
    }
}
