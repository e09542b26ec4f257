/*
 * Hands out one metadata loader per kind of metadata, and every member is internal, so code
 * outside this assembly cannot reach them. Fixed kinds such as users, tags, settings and server
 * version are properties. Kinds that depend on input are methods that take object type names,
 * property groups, a date interval, a script bundle reference or an app id. Each returned loader
 * then offers the get, refresh and clear calls of its interface.
 */
using System.Collections.Generic;
using DorvaLin.Core.Storage.Metadata.Loading.Entities;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Crafty.Scripting;
using LorleRix.DomainEntity.Crafty.Settings;
using LorleRix.DomainEntity.Property;
using LorleRix.DomainEntity.Settings;
using LorleRix.DomainEntity.Tagging;

namespace DorvaLin.Core.Storage.Metadata.Loading
{
    public interface IMetadataLoaderRepository
    {
        internal IMetadataLoader<CurrentUserObject> UserSelf { get; }

        internal IMetadataLoader<PermissionOwnerList<UserObject>> Users { get; }

        internal IMetadataLoader<PermissionOwnerList<GroupObject>> Groups { get; }

        internal IMetadataLoader<PermissionOwnerList<ResourceObject>> Resources { get; }

        /// <summary>
        /// Users loader that takes the object type names for foreign access as input; the group and
        /// resource variants below follow the same pattern.
        /// </summary>
        internal IMetadataLoader<PermissionOwnerList<UserObject>> UsersWithForeignAccess(IEnumerable<ObjectTypeName> foreignAccessObjectTypeNames);

        internal IMetadataLoader<PermissionOwnerList<GroupObject>> GroupsWithForeignAccess(IEnumerable<ObjectTypeName> foreignAccessObjectTypeNames);

        internal IMetadataLoader<PermissionOwnerList<ResourceObject>> ResourcesWithForeignAccess(IEnumerable<ObjectTypeName> foreignAccessObjectTypeNames);

        /// <summary>
        /// A single loader covers all the given object types and yields their metadata as one
        /// collection.
        /// </summary>
        internal IMetadataLoader<ObjectTypeMetadataCollection> ObjectTypeMetadata(IEnumerable<ObjectTypeName> objectTypeNames);

        internal IMetadataLoader<AddressFieldRelationList> AddressFieldRelations { get; }

        internal IMetadataLoader<SyncInfo> SyncInfo(ObjectTypeName objectTypeName);

        internal IMetadataLoader<UserTagList> UserTags { get; }

        internal IMetadataLoader<ServerVersionInformation> ServerVersion { get; }

        internal IMetadataLoader<ServerSupportedLanguageList> ServerLanguages { get; }

        internal IMetadataLoader<GeneralSettingsObject> GeneralSettings { get; }

        internal IMetadataLoader<DossierSettingsObject> DossierSettings { get; }

        internal IMetadataLoader<SmartSearchSettingsObject> SmartSearchSettings { get; }

        internal IMetadataLoader<CurrencySettingsObject> CurrencySettings { get; }

        internal IMetadataLoader<CountrySettingsObject> CountrySettings { get; }

        internal IMetadataLoader<ServerProperties> ServerProperties(IEnumerable<string> propertyGroups);

        /// <summary>
        /// Public holidays loader for the interval from intervalStart to intervalEnd.
        /// </summary>
        internal IMetadataLoader<PublicHolidayCollection> PublicHolidays(System.DateTime intervalStart, System.DateTime intervalEnd);

        internal IMetadataLoader<ParsedCraftyDefinitions> CraftyDefinitions { get; }

        /// <summary>
        /// The bundle is named by scriptBundleRef; scriptBundleHash is optional and defaults to
        /// null.
        /// </summary>
        internal IMetadataLoader<CraftyScriptBundle> CraftyScriptBundle(string scriptBundleRef, string scriptBundleHash = null);

        internal IMetadataLoader<CraftyAppSettingSchemas> CraftyAppSettingSchemas { get; }

        /// <summary>
        /// Effective settings values for the one app named by appId.
        /// </summary>
        internal IMetadataLoader<CraftyAppSettingValues> EffectiveCraftyAppSettings(string appId);
    }
}
