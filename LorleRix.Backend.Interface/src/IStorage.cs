using System.Collections.Generic;
using System.Threading.Tasks;
using VelreRa.Http;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Description;
using LorleRix.DomainEntity.Schema;
using LorleRix.DomainEntity.Settings;
using LorleRix.DomainEntity.Property;
using LorleRix.DomainEntity.Scripting;

namespace LorleRix.Backend.Interface
{
    /// <summary>
    /// Offline persistence of login, schema, metadata, permission owners and settings. Most Store
    /// methods replace the whole set that was stored before.
    /// </summary>
    public interface IStorage
    {
        /// <summary>
        /// Keeps the login data so a later session can start from it; ClearLoginData removes it
        /// again.
        /// </summary>
        Task StoreLoginData(ILoginData loginData);

        Task ClearLoginData();

        /// <summary>
        /// Records which session the cached data belongs to.
        /// </summary>
        Task StoreCacheOwner(SessionReference cacheOwner);

        Task StoreApps(AppsJson apps);

        Task StoreUserSelf(CurrentUserObject userObject);

        /// <summary>
        /// Store Data Schema information offline
        /// Overwrites ALL previously stored Schema Information
        /// </summary>
        /// <param name="schema">Data Schema</param>
        Task StoreSchema(Schema schema);

        /// <summary>
        /// Store single Description object offline
        /// Overwrites Description object with identical Objecttype
        /// </summary>
        /// <param name="description">Description for Item that is to be stored</param>
        Task StoreDescription(DataObjectDescription description);

        /// <summary>
        /// Store Meta Data information offline
        /// Overwrites ALL previously stored Meta Data
        /// </summary>
        /// <param name="metadata">Meta Data for Address, Calendar etc</param>
        Task StoreMetadata(Metadata metadata);

        /// <summary>
        /// Store SyncInfo information offline
        /// Overwrites ALL previously stored SyncInfo
        /// </summary>
        /// <param name="syncInfo">SyncInfo object containing known Data Objects</param>
        Task StoreSyncInfo(SyncInfo syncInfo);

        /// <summary>
        /// Store Users information offline
        /// Overwrites ALL previously stored Users
        /// </summary>
        /// <param name="users">List of users</param>
        Task StoreUsers(PermissionOwnerList<UserObject> users);

        /// <summary>
        /// Store Users information offline
        /// Overwrites ALL previously stored Users
        /// </summary>
        /// <param name="users">List of users</param>
        Task StoreUsersWithObjectTypes(PermissionOwnerList<UserObject> users);

        /// <summary>
        /// Store Groups information offline
        /// Overwrites ALL previously stored Groups
        /// </summary>
        /// <param name="groups">List of Groups</param>
        Task StoreGroups(PermissionOwnerList<GroupObject> groups);

        /// <summary>
        /// Store Groups information offline
        /// Overwrites ALL previously stored Groups
        /// </summary>
        /// <param name="groups">List of Groups</param>
        Task StoreGroupsWithObjectTypes(PermissionOwnerList<GroupObject> groups);

        /// <summary>
        /// Store Resources information offline
        /// Overwrites ALL previously stored Resources
        /// </summary>
        /// <param name="resources">List of Resources</param>
        Task StoreResources(PermissionOwnerList<ResourceObject> resources);

        /// <summary>
        /// Store Resources information offline
        /// Overwrites ALL previously stored Resources
        /// </summary>
        /// <param name="resources">List of Resources</param>
        Task StoreResourcesWithObjectTypes(PermissionOwnerList<ResourceObject> resources);

        /// <summary>
        /// Stores the address field relations.
        /// Overwrites all existing objects.
        /// </summary>
        /// <param name="addressFieldRelationList">The address field relation list to store.</param>
        /// <returns></returns>
        Task StoreAddressFieldRelations(AddressFieldRelationList addressFieldRelationList);

        /// <summary>
        /// Only the given property groups are meant to be stored together with the server
        /// properties.
        /// </summary>
        Task StoreServerProperties(IEnumerable<string> propertyGroups, ServerProperties serverProperties);
        /// <summary>
        /// General, dossier and smart search settings are each stored by their own method.
        /// </summary>
        Task StoreGeneralSettings(GeneralSettingsObject generalSettingsObject);
        Task StoreDossierSettings(DossierSettingsObject dossierSettingsObject);
        Task StoreSmartSearchSettings(SmartSearchSettingsObject smartSearchSettingsObject);

        /// <summary>
        /// Stores the server version so that it is still known when offline.
        /// </summary>
        Task StoreServerVersionInformation(ServerVersionInformation serverVersionInformation);

        Task StoreTags(TagList tagList);

        Task StorePublicHolidays(PublicHolidayCollection publicHolidays);

        /// <summary>
        /// The script libraries are stored together with the bundle reference they came with.
        /// </summary>
        Task StoreScriptLibraries(ScriptLibraryList scriptLibraryList, string scriptBundleRef);
    }
}
