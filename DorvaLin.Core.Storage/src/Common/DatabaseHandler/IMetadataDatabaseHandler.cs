/*
 * Declares the asynchronous storage contract for server metadata: a login check, initialization
 * tied to a cache-owner session, and reads and removals of users, groups, resources, schemas,
 * descriptions, settings, tags, holidays, apps and script libraries. It also inherits
 * IDatabaseHandler and IStorage. Entries are keyed by object type name, by script bundle
 * reference, or by nothing.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VelreRa.Http;
using LorleRix.Backend.Interface;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Description;
using LorleRix.DomainEntity.Property;
using LorleRix.DomainEntity.Schema;
using LorleRix.DomainEntity.Scripting;
using LorleRix.DomainEntity.Settings;

namespace DorvaLin.Core.Storage.Common.DatabaseHandler
{
	public interface IMetadataDatabaseHandler : IDatabaseHandler, IStorage
	{
		Task<bool> CheckLoginData(LoginData loginData);
		Task InitializeDatabase(SessionReference cacheOwner);
		Task<SessionReference> GetCacheOwner();
		Task<PermissionOwnerList<UserObject>> GetUsers();
		/// <summary>
		/// GetUsers, GetGroups and GetResources each have an overload that takes a list of object
		/// type names for foreign edit permissions. Their parameterless forms take no such list.
		/// </summary>
		Task<PermissionOwnerList<UserObject>> GetUsers(List<ObjectTypeName> foreignEditPermissions);
		Task<PermissionOwnerList<GroupObject>> GetGroups();
		Task<PermissionOwnerList<GroupObject>> GetGroups(List<ObjectTypeName> foreignEditPermissions);
		Task<PermissionOwnerList<ResourceObject>> GetResources();
		Task<PermissionOwnerList<ResourceObject>> GetResources(List<ObjectTypeName> foreignEditPermissions);
		Task<CurrentUserObject> GetUserSelf();
		Task<Schema> GetSchema(ObjectTypeName objectTypeName);
		Task<AddressFieldRelationList> GetAddressFieldRelations();
		Task<DataObjectDescription> GetDescription(ObjectTypeName objectTypeName);
		Task<LorleRix.DomainEntity.Metadata> GetMetadata(IEnumerable<ObjectTypeName> objectTypeNames);
		Task<SyncInfo> GetSyncInfo(ObjectTypeName objectTypeName);
		Task<AppsJson> GetApps();
		Task<GeneralSettingsObject> GetGeneralSettings();
		Task<DossierSettingsObject> GetDossierSettings();
		Task<SmartSearchSettingsObject> GetSmartSearchSettings();
		Task<ServerProperties> LoadServerProperties(IEnumerable<string> propertyGroups);
		Task<ServerVersionInformation> GetServerVersionInformation();
		Task<TagList> GetTags();
		/// <summary>
		/// Both interval bounds are optional tick counts, and leaving either out passes null.
		/// </summary>
		Task<PublicHolidayCollection> GetPublicHolidays(long? startIntervalTicks = null, long? endIntervalTicks = null);
		Task<ScriptLibraryList> GetScriptLibraries(string scriptBundleRef);
		/// <summary>
		/// Most getters have a matching remover. GetMetadata, GetSyncInfo and LoadServerProperties
		/// have none here.
		/// </summary>
		Task RemoveSchema(ObjectTypeName objectTypeName);
		Task RemoveUsers();
		Task RemoveGroups();
		Task RemoveResources();
		Task RemoveAddressFieldRelations();
		Task RemoveDescription(ObjectTypeName objectTypeName);
		Task RemoveApps();
		Task ClearObjectTypeName(ObjectTypeName objectTypeName);
		Task RemoveServerVersionInformation();
		Task RemoveGeneralSettings();
		Task RemoveDossierSettings();
		Task RemoveSmartSearchSettings();
		Task RemoveUserSelf();
		Task RemoveTags();
		Task RemovePublicHolidays();
		Task RemoveScriptLibraries(string scriptBundleRef);
	}
}
