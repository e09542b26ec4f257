/*
 * Keeps cached server metadata and stored login credentials in a local SQLite database, reached
 * through one lazily opened connection that every public method awaits before it touches a table.
 * Every kind of metadata lives in MetadataInformation rows keyed by a MetadataType and a SubType
 * string. Each row holds the object as JSON in Content and its ETag in a separate property. The
 * Store methods write these rows through StoreMetadataInformation, the Get methods read them back
 * through LoadMetadataInformation and DeserializeMetadata, and the Remove methods delete them
 * through RemoveByMetaDataType, so the store, get and remove calls for one kind must use the same
 * SubType. Resetting drops the tables and swaps the lazy connection so that the next call reopens
 * the database and runs maintenance again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using VelreRa.Http;
using VelreRa.Logging;
using VelreRa.Rest;
using VelreRa.Util;
using Newtonsoft.Json;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using DorvaLin.Core.Storage.Common.SQLite;
using DorvaLin.Core.Storage.Database.Migration;
using DorvaLin.Core.Storage.Database.Model;
using DorvaLin.Core.Storage.LocalFileStorage;
using LorleRix.Backend.Interface.Http.Exception;
using DomainEntity = LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Database
{
  public class MetadataDatabaseHandler : IMetadataDatabaseHandler
  {
    /// <summary>
    /// SubType for the full permission-owner lists written by the WithObjectTypes methods, so they
    /// sit beside the plain Users, Groups and Resources rows and never overwrite them; the
    /// parameterless getters read those plain rows with an empty SubType.
    /// </summary>
    private const string WITH_OBJECT_TYPES_POSTFIX = "_With_Object_Types";
    private readonly ILogger _logger = LogManager.Get<MetadataDatabaseHandler>();
    /// <summary>
    /// Not readonly because DropDatabase swaps in a fresh lazy wrapper; every query awaits its
    /// Value, so replacing it is what makes the next call reopen the database.
    /// </summary>
    private AsyncLazy<ISQLiteConnectionWrapper> _lazyConnection;
    private readonly IHashUtil _hashUtil;
    private readonly IStorageItemRepository _storageItemRepository;
    private readonly IMetadataDatabaseMaintainer _databaseMaintainer;
    private readonly ISQLiteConnectionFactory _connectionFactory;

    public MetadataDatabaseHandler(
      IHashUtil hashUtil,
      IStorageItemRepository storageItemRepository,
      IMetadataDatabaseMaintainer databaseMaintainer,
      ISQLiteConnectionFactory connectionFactory)
    {
      _storageItemRepository = storageItemRepository;
      _databaseMaintainer = databaseMaintainer;
      _connectionFactory = connectionFactory;
      _hashUtil = hashUtil;
      // Nothing is opened here: folder creation, maintenance and connection creation are deferred
      // to the lazy wrapper, which runs OpenDatabaseAsync when a method awaits its Value.
      _lazyConnection = new AsyncLazy<ISQLiteConnectionWrapper>(async () => await OpenDatabaseAsync());
    }

    /// <summary>
    /// Order matters: the folder must exist before the maintainer works on the database file at
    /// that path, and the connection is created only after maintenance has finished with the file.
    /// </summary>
    private async Task<ISQLiteConnectionWrapper> OpenDatabaseAsync()
    {
      await CreateDatabaseFolder();
      string databasePath = _storageItemRepository.MetadataDatabaseFile.Path;
      await _databaseMaintainer.Maintain(databasePath);
      return _connectionFactory.Create(databasePath);
    }

    private async Task CreateDatabaseFolder()
    {
      await _storageItemRepository.MetadataDatabaseFile.Folder.EnsureExistsAsync();
    }

    public async Task ResetDatabase()
    {
      await DropDatabase();
    }

    /// <summary>
    /// Drops the internal, credential and metadata tables on the current connection, then replaces
    /// the lazy wrapper so the next access runs OpenDatabaseAsync again, including the maintainer,
    /// instead of reusing the connection whose tables were just dropped.
    /// </summary>
    private async Task DropDatabase()
    {
      ISQLiteConnectionWrapper connection = await _lazyConnection.Value;
      await connection.DropTableAsync<DatabaseInternal>();
      await connection.DropTableAsync<SerializedCredentials>();
      await connection.DropTableAsync<MetadataInformation>();
      // invalidate some internal cached objects
      _lazyConnection = new AsyncLazy<ISQLiteConnectionWrapper>(async () => await OpenDatabaseAsync());
    }

    /// <summary>
    /// The whole credentials table is read and compared in memory, because the password check goes
    /// through the hash utility rather than the query; the result is true if any stored row
    /// matches.
    /// </summary>
    public async Task<bool> CheckLoginData(LoginData loginData)
    {
      List<SerializedCredentials> credentialsList = await(await _lazyConnection.Value)
                                                      .Table<SerializedCredentials>()
                                                      .ToListAsync();
      return credentialsList.Any(c => LoginCredentialsEquals(loginData, c));
    }

    /// <summary>
    /// User name, host and port must be equal and the password must pass the hash check against the
    /// stored value. Tenant counts only when both sides have one: a stored row without a tenant
    /// matches a login naming tenant T, and a stored tenant T matches a login without a tenant, but
    /// stored T against login U fails.
    /// </summary>
    private bool LoginCredentialsEquals(ILoginData loginData, SerializedCredentials serializedCredentials)
    {
      bool equals = loginData.Credentials.UserName.Equals(serializedCredentials.UserName)
                    && _hashUtil.CheckHash(loginData.Credentials.Password, serializedCredentials.Password)
                    && loginData.WebService.Host.Equals(serializedCredentials.Host)
                    && loginData.WebService.Port.Equals(serializedCredentials.Port);
      if (loginData.Credentials?.Tenant != null && serializedCredentials.Tenant != null)
      {
        return equals && loginData.Credentials.Tenant.Equals(serializedCredentials.Tenant);
      }
      return equals;
    }

    /// <summary>
    /// Returns every row for the user name, possibly several that differ in host, port or tenant;
    /// no password check is done here.
    /// </summary>
    public async Task<List<SerializedCredentials>> GetSerializedCredentials(string username)
    {
      return await(await _lazyConnection.Value)
                   .Table<SerializedCredentials>()
                   .Where(d => d.UserName.Equals(username))
                   .ToListAsync();
    }

    /// <summary>
    /// A row is written only when no stored row matches these credentials, so logging in again with
    /// the same data leaves the table unchanged. SingleOrDefault throws InvalidOperationException
    /// if two stored rows both match.
    /// </summary>
    public async Task StoreLoginData(ILoginData loginData)
    {
      ISQLiteConnectionWrapper connection = await _lazyConnection.Value;
      SerializedCredentials serializedCredentials = new SerializedCredentials(loginData, _hashUtil);
      List<SerializedCredentials> credentialsList = await connection.Table<SerializedCredentials>().ToListAsync();
      if (credentialsList.SingleOrDefault(c => LoginCredentialsEquals(loginData, c)) == null)
      {
        await connection.InsertOrReplaceAsync(serializedCredentials);
      }
    }

    /// <summary>
    /// Reset must come first: it drops the tables and replaces the lazy connection, so storing the
    /// cache owner afterwards reopens and maintains the database before the owner is written.
    /// </summary>
    public async Task InitializeDatabase(DomainEntity.SessionReference cacheOwner)
    {
      await ResetDatabase();
      await StoreCacheOwner(cacheOwner);
    }

    /// <summary>
    /// Throws OfflineNotFoundException until StoreCacheOwner or InitializeDatabase has written the
    /// owner.
    /// </summary>
    public async Task<DomainEntity.SessionReference> GetCacheOwner()
    {
      return await LoadMetadataInformation<DomainEntity.SessionReference>(MetadataType.CacheOwner);
    }

    public async Task StoreCacheOwner(DomainEntity.SessionReference cacheOwner)
    {
      MetadataInformation cacheOwnerMetadataInformation = new MetadataInformation(MetadataType.CacheOwner, cacheOwner);
      await StoreMetadataInformation(cacheOwnerMetadataInformation);
    }

    public async Task<DomainEntity.PermissionOwnerList<DomainEntity.UserObject>> GetUsers()
    {
      return await LoadMetadataInformation<DomainEntity.PermissionOwnerList<DomainEntity.UserObject>>(MetadataType.Users);
    }

    public async Task<DomainEntity.PermissionOwnerList<DomainEntity.UserObject>> GetUsers(List<DomainEntity.ObjectTypeName> foreignEditPermissions)
    {
      return await LoadPermissionOwnersWithType<DomainEntity.UserObject>(foreignEditPermissions,
                                                                         MetadataType.Users);
    }

    public async Task<DomainEntity.PermissionOwnerList<DomainEntity.GroupObject>> GetGroups()
    {
      return await LoadMetadataInformation<DomainEntity.PermissionOwnerList<DomainEntity.GroupObject>>(MetadataType.Groups);
    }

    public async Task<DomainEntity.PermissionOwnerList<DomainEntity.GroupObject>> GetGroups(List<DomainEntity.ObjectTypeName> foreignEditPermissions)
    {
      return await LoadPermissionOwnersWithType<DomainEntity.GroupObject>(foreignEditPermissions,
                                                                          MetadataType.Groups);
    }

    public async Task<DomainEntity.PermissionOwnerList<DomainEntity.ResourceObject>> GetResources()
    {
      return await LoadMetadataInformation<DomainEntity.PermissionOwnerList<DomainEntity.ResourceObject>>(MetadataType.Resources);
    }

    public async Task<DomainEntity.PermissionOwnerList<DomainEntity.ResourceObject>> GetResources(List<DomainEntity.ObjectTypeName> foreignEditPermissions)
    {
      return await LoadPermissionOwnersWithType<DomainEntity.ResourceObject>(foreignEditPermissions,
                                                                             MetadataType.Resources);
    }

    /// <summary>
    /// Loads the full list stored under WITH_OBJECT_TYPES_POSTFIX, keeps the owners whose
    /// HasRightForObjectType accepts the given names, and copies the stored list's ETag onto the
    /// new list so callers still see the cached version tag. Throws OfflineNotFoundException when
    /// that row was never stored, even if the plain list exists.
    /// </summary>
    private async Task<DomainEntity.PermissionOwnerList<T>> LoadPermissionOwnersWithType<T>(List<DomainEntity.ObjectTypeName> objectTypeNames, MetadataType metadataType) where T : DomainEntity.IPermissionObject
    {
      DomainEntity.PermissionOwnerList<T> storedPermissionOwnerList =
        await LoadMetadataInformation<DomainEntity.PermissionOwnerList<T>>(metadataType, WITH_OBJECT_TYPES_POSTFIX);
      List<T> optimizedPermissionOwnerList = new List<T>(storedPermissionOwnerList.Where(permissionOwner => permissionOwner.HasRightForObjectType(objectTypeNames)));
      return new DomainEntity.PermissionOwnerList<T>(optimizedPermissionOwnerList)
      {
        ETag = storedPermissionOwnerList.ETag
      };
    }

    public async Task<DomainEntity.CurrentUserObject> GetUserSelf()
    {
      return await LoadMetadataInformation<DomainEntity.CurrentUserObject>(MetadataType.UserSelf);
    }

    public async Task<DomainEntity.Schema.Schema> GetSchema(DomainEntity.ObjectTypeName objectTypeName)
    {
      // The SubType is the object type name, which is what StoreSchema passes from
      // schema.ObjectTypeName.
      return await LoadMetadataInformation<DomainEntity.Schema.Schema>(MetadataType.Schema, objectTypeName);
    }

    public async Task<DomainEntity.Description.DataObjectDescription> GetDescription(DomainEntity.ObjectTypeName objectTypeName)
    {
      var result =
        await LoadMetadataInformation<DomainEntity.Description.DataObjectDescription>(MetadataType.DataObjectDescription, objectTypeName);
      // The name from the argument is written onto the result, so the returned description carries
      // the requested type name whatever the deserialized JSON held.
      result.ObjectTypeName = objectTypeName;
      return result;
    }

    /// <summary>
    /// Loads schema and description per type; a type missing either row is logged and skipped
    /// rather than failing the call. The ETag comes from the first type whose schema loaded, which
    /// works because StoreMetadata stamps the same ETag on every schema. For example, types A and B
    /// with only A stored give metadata for A alone; if none load, including for an empty input,
    /// OfflineNotFoundException is thrown.
    /// </summary>
    public async Task<DomainEntity.Metadata> GetMetadata(IEnumerable<DomainEntity.ObjectTypeName> objectTypeNames)
    {
      DomainEntity.Metadata metadata = new DomainEntity.Metadata();

      foreach (DomainEntity.ObjectTypeName objectTypeName in objectTypeNames)
      {
        try
        {
          DomainEntity.Schema.Schema schema = await GetSchema(objectTypeName);
          DomainEntity.Description.DataObjectDescription description = await GetDescription(objectTypeName);
          DomainEntity.ObjectTypeMetadata objectTypeMetadata = new DomainEntity.ObjectTypeMetadata(schema, description);
          metadata[objectTypeName] = objectTypeMetadata;

          if (string.IsNullOrWhiteSpace(metadata.ETag))
          {
            metadata.ETag = schema.ETag;
          }
        }
        catch (OfflineNotFoundException)
        {
          _logger.Warn($"Metadata was not found for {objectTypeName} in database.");
        }
      }

      if (!metadata.ObjectTypeNames.Any())
      {
        throw new OfflineNotFoundException();
      }

      return metadata;
    }

    public async Task<DomainEntity.SyncInfo> GetSyncInfo(DomainEntity.ObjectTypeName objectTypeName)
    {
      // Keyed by object type name, matching the DataObjectType that StoreSyncInfo uses as SubType.
      return await LoadMetadataInformation<DomainEntity.SyncInfo>(MetadataType.SyncInfo, objectTypeName);
    }

    public async Task<DomainEntity.AddressFieldRelationList> GetAddressFieldRelations()
    {
      return await LoadMetadataInformation<DomainEntity.AddressFieldRelationList>(MetadataType.AddressFieldRelation);
    }

    public async Task<DomainEntity.AppsJson> GetApps()
    {
      return await LoadMetadataInformation<DomainEntity.AppsJson>(MetadataType.Apps);
    }

    public async Task<DomainEntity.Settings.GeneralSettingsObject> GetGeneralSettings()
    {
      // The three settings kinds share MetadataType.Settings and differ only by these literal
      // SubType strings, which must match the ones in the matching Store and Remove methods.
      return await LoadMetadataInformation<DomainEntity.Settings.GeneralSettingsObject>(MetadataType.Settings, "GeneralSettings");
    }

    public async Task<DomainEntity.Settings.DossierSettingsObject> GetDossierSettings()
    {
      return await LoadMetadataInformation<DomainEntity.Settings.DossierSettingsObject>(MetadataType.Settings, "DossierSettings");
    }

    public async Task<DomainEntity.Settings.SmartSearchSettingsObject> GetSmartSearchSettings()
    {
      return await LoadMetadataInformation<DomainEntity.Settings.SmartSearchSettingsObject>(MetadataType.Settings, "SmartSearchSettings");
    }

    /// <summary>
    /// Group names are lowercased to match how StoreServerProperties keys its rows. A group
    /// containing '%' goes through LoadMultipleMetadataInformation, which flattens the lists of all
    /// rows passing its Like filter and adds nothing when none pass. Any other group goes through
    /// LoadMetadataInformation and throws OfflineNotFoundException if its row is missing, which
    /// fails the whole call.
    /// </summary>
    public async Task<DomainEntity.Property.ServerProperties> LoadServerProperties(IEnumerable<string> propertyGroups)
    {
      List<DomainEntity.Property.ServerProperty> propertyList = new List<DomainEntity.Property.ServerProperty>();

      foreach (string group in propertyGroups)
      {
        if (group.Contains('%'))
        {
          IEnumerable<IEnumerable<DomainEntity.Property.ServerProperty>> groups =
            await LoadMultipleMetadataInformation<IEnumerable<DomainEntity.Property.ServerProperty>>(MetadataType.ServerProperty, group.ToLowerInvariant());
          propertyList.AddRange(groups.SelectMany(p => p));
        }
        else
        {
          IEnumerable<DomainEntity.Property.ServerProperty> properties =
            await LoadMetadataInformation<IEnumerable<DomainEntity.Property.ServerProperty>>(MetadataType.ServerProperty, group.ToLowerInvariant());
          propertyList.AddRange(properties);
        }
      }

      return new DomainEntity.Property.ServerProperties
      {
        Properties = propertyList.ToArray()
      };
    }

    public async Task<DomainEntity.ServerVersionInformation> GetServerVersionInformation()
    {
      return await LoadMetadataInformation<DomainEntity.ServerVersionInformation>(MetadataType.ServerVersion);
    }

    public async Task<DomainEntity.TagList> GetTags()
    {
      return await LoadMetadataInformation<DomainEntity.TagList>(MetadataType.Tags);
    }

    /// <summary>
    /// Filtering needs both bounds; with one or none the stored collection is returned whole.
    /// Bounds are exclusive: with start 100 and end 200 ticks, a holiday at 150 is kept and
    /// holidays at exactly 100 or 200 are dropped. The null check covers stored content that
    /// deserializes to null; a missing row still throws OfflineNotFoundException from
    /// LoadMetadataInformation.
    /// </summary>
    public async Task<DomainEntity.PublicHolidayCollection> GetPublicHolidays(long? startIntervalTicks = null, long? endIntervalTicks = null)
    {
      DomainEntity.PublicHolidayCollection result = await LoadMetadataInformation<DomainEntity.PublicHolidayCollection>(MetadataType.PublicHolidays);

      if (result == null)
      {
        return new DomainEntity.PublicHolidayCollection();
      }

      return startIntervalTicks.HasValue && endIntervalTicks.HasValue 
        ? new DomainEntity.PublicHolidayCollection((result.ToList().Where(p => p.Date.Ticks > startIntervalTicks && p.Date.Ticks < endIntervalTicks)).ToList()) 
        : result;
    }

    public async Task<DomainEntity.Scripting.ScriptLibraryList> GetScriptLibraries(string scriptBundleRef)
    {
      // Keyed by the bundle reference, which must match the one given to StoreScriptLibraries and
      // RemoveScriptLibraries.
      return await LoadMetadataInformation<DomainEntity.Scripting.ScriptLibraryList>(MetadataType.ScriptLibraries, scriptBundleRef);
    }

    /// <summary>
    /// Unlike LoadMetadataInformation, this returns an empty sequence instead of throwing when
    /// nothing matches, and its SubType test goes through Like. The Select is deferred, so rows are
    /// deserialized only when the result is enumerated.
    /// </summary>
    private async Task<IEnumerable<T>> LoadMultipleMetadataInformation<T>(MetadataType metadataType, string subType = "")
    {
      List<MetadataInformation> metadataInformationList = await
       (await _lazyConnection.Value).Table<MetadataInformation>()
                                    .Where(info => info.Type == metadataType && Like(info.SubType, subType))
                                    .ToListAsync();

      return metadataInformationList.Select(DeserializeMetadata<T>);
    }

    /// <summary>
    /// Rows are looked up by type and exact SubType; the empty default is what the parameterless
    /// getters such as GetTags and GetApps use. No row raises OfflineNotFoundException, which
    /// GetMetadata catches per type. More than one matching row makes SingleOrDefault throw
    /// InvalidOperationException.
    /// </summary>
    private async Task<T> LoadMetadataInformation<T>(MetadataType metadataType, string subType = "")
    {
      MetadataInformation metadataInformation = (await(await _lazyConnection.Value).Table<MetadataInformation>()
                                                                                   .Where(info =>
                                                                                            info.Type ==
                                                                                                  metadataType &&
                                                                                            info.SubType == subType)
                                                                                   .ToListAsync()).SingleOrDefault();
      if (metadataInformation == null)
      {
        throw new OfflineNotFoundException();
      }

      return DeserializeMetadata<T>(metadataInformation);
    }

    /// <summary>
    /// The ETag is held in the row's own property rather than in the JSON, so it is copied onto any
    /// result that implements IETagObject after deserialization; other types come back without it.
    /// </summary>
    private static T DeserializeMetadata<T>(MetadataInformation metadataInformation)
    {
      T resultObject = JsonConvert.DeserializeObject<T>(metadataInformation.Content);

      if (resultObject is IETagObject)
      {
        (resultObject as IETagObject).ETag = metadataInformation.ETag;
      }

      return resultObject;
    }

    public async Task StoreTags(DomainEntity.TagList tagList)
    {
      MetadataInformation tagsMetadataInformation = new MetadataInformation(MetadataType.Tags, tagList);
      await StoreMetadataInformation(tagsMetadataInformation);
    }

    public async Task StoreUserSelf(DomainEntity.CurrentUserObject userObject)
    {
      MetadataInformation userSelfMetadataInformation = new MetadataInformation(MetadataType.UserSelf, userObject);
      await StoreMetadataInformation(userSelfMetadataInformation);
    }

    public async Task StoreSchema(DomainEntity.Schema.Schema schema)
    {
      MetadataInformation schemaMetadataInformation = new MetadataInformation(MetadataType.Schema, schema, schema.ObjectTypeName);
      await StoreMetadataInformation(schemaMetadataInformation);
    }

    public async Task StoreDescription(DomainEntity.Description.DataObjectDescription description)
    {
      MetadataInformation descriptionMetadataInformation = new MetadataInformation(
        MetadataType.DataObjectDescription, description, description.ObjectTypeName);
      await StoreMetadataInformation(descriptionMetadataInformation);
    }

    /// <summary>
    /// Every schema and description is stamped with the container's ETag before it is stored, which
    /// lets GetMetadata recover a single ETag from the first schema later. After writing, rows for
    /// types absent from this metadata are removed, so the stored schema and description rows
    /// follow the given set of types.
    /// </summary>
    public async Task StoreMetadata(DomainEntity.Metadata metadata)
    {
      IEnumerable<DomainEntity.ObjectTypeMetadata> metadataList = metadata.ObjectTypeNames.Select(
        objectTypeName => metadata[objectTypeName]);

      foreach (DomainEntity.ObjectTypeMetadata objectTypeMetadata in metadataList)
      {
        objectTypeMetadata.Description.ETag = metadata.ETag;
        objectTypeMetadata.Schema.ETag = metadata.ETag;

        await StoreSchema(objectTypeMetadata.Schema);
        await StoreDescription(objectTypeMetadata.Description);
      }

      await CleanNotStoredMetadata(metadata);
    }

    /// <summary>
    /// Collects the SubType of every schema and description row as an object type name; Distinct
    /// folds the two rows per type into one name. Names missing from the new metadata lose both
    /// rows: with A, B and C stored and only A and B written, the schema and description of C are
    /// deleted.
    /// </summary>
    private async Task CleanNotStoredMetadata(DomainEntity.Metadata metadata)
    {
      // clean schema rest of the unused schema
      List<DomainEntity.ObjectTypeName> schemaObjectTypeNames = (await(await _lazyConnection.Value)
                                                                   .Table<MetadataInformation>()
                                                                   .Where(
                                                                          metadataInformation =>
                                                                          metadataInformation.Type ==
                                                                                                 MetadataType.
                                                                                                   Schema ||
                                                                          metadataInformation.Type ==
                                                                                                 MetadataType.
                                                                                                   DataObjectDescription)
                                                                   .ToListAsync()).Select(
                                                                                          metadataInformation =>
                                                                                          (DomainEntity.ObjectTypeName)
                                                                                          metadataInformation.
                                                                                            SubType).Distinct().Except(metadata.ObjectTypeNames).ToList();

      foreach (var objectTypeName in schemaObjectTypeNames)
      {
        await ClearObjectTypeName(objectTypeName);
      }
    }

    public async Task StoreSyncInfo(DomainEntity.SyncInfo syncInfo)
    {
      MetadataInformation syncInfoMetadataInformation = new MetadataInformation(
        MetadataType.SyncInfo, syncInfo, syncInfo.DataObjectType);
      await StoreMetadataInformation(syncInfoMetadataInformation);
    }

    public async Task StoreAddressFieldRelations(DomainEntity.AddressFieldRelationList addressFieldRelationList)
    {
      MetadataInformation addressFieldRelationInformation = new MetadataInformation(
        MetadataType.AddressFieldRelation, addressFieldRelationList);
      await StoreMetadataInformation(addressFieldRelationInformation);
    }

    public async Task StoreGeneralSettings(DomainEntity.Settings.GeneralSettingsObject generalSettingsObject)
    {
      MetadataInformation settingsInformation = new MetadataInformation(
        MetadataType.Settings, generalSettingsObject, "GeneralSettings");
      await StoreMetadataInformation(settingsInformation);
    }

    public async Task StoreDossierSettings(DomainEntity.Settings.DossierSettingsObject dossierSettingsObject)
    {
      MetadataInformation settingsInformation = new MetadataInformation(
        MetadataType.Settings, dossierSettingsObject, "DossierSettings");
      await StoreMetadataInformation(settingsInformation);
    }

    public async Task StoreSmartSearchSettings(DomainEntity.Settings.SmartSearchSettingsObject
                                                 smartSearchSettingsObject)
    {
      MetadataInformation settingsInformation = new MetadataInformation(
        MetadataType.Settings, smartSearchSettingsObject, "SmartSearchSettings");
      await StoreMetadataInformation(settingsInformation);
    }

    /// <summary>
    /// Properties are grouped by lowercased group name, and each group is written as one row under
    /// that name. Requested groups with no properties get an empty row, so a later
    /// LoadServerProperties finds them instead of throwing. Rows whose group was neither requested
    /// nor returned are deleted. For example, requesting A and B when the server returns groups a
    /// and c writes a and c, writes an empty b and deletes an older row d.
    /// </summary>
    public async Task StoreServerProperties(IEnumerable<string> propertyGroups, DomainEntity.Property.ServerProperties serverProperties)
    {
      Dictionary<string, IGrouping<string, DomainEntity.Property.ServerProperty>> groupedProperties = serverProperties.Properties.GroupBy(property => property.Group.ToLowerInvariant()).ToDictionary(grouping =>
              grouping.Key, grouping => grouping);
      List<string> propertyGroupList = propertyGroups.Select(group => group.ToLowerInvariant()).ToList();

      foreach (KeyValuePair<string, IGrouping<string, DomainEntity.Property.ServerProperty>>
                 grouping in groupedProperties)
      {
        MetadataInformation property = new MetadataInformation(
          MetadataType.ServerProperty, grouping.Value, grouping.Key);
        await StoreMetadataInformation(property);
      }

      // Requested names are lowercased too, so a request for "A" counts as covered by the returned
      // group "a" and gets no empty row.
      foreach (string group in propertyGroupList.Except(groupedProperties.Keys))
      {
        MetadataInformation property = new MetadataInformation(
          MetadataType.ServerProperty, Enumerable.Empty<DomainEntity.Property.ServerProperty>(), group);
        await StoreMetadataInformation(property);
      }

      ISQLiteConnectionWrapper connection = await _lazyConnection.Value;

      List<string> metadataToBeDeleted = (await connection.Table<MetadataInformation>()
                                                          .Where(
                                                                 info =>
                                                                 info.Type == MetadataType.ServerProperty)
                                                          .ToListAsync()).Select(meta => meta.SubType).Except(
                                                                                                              propertyGroupList.Union(
                                                                                                                                      groupedProperties
                                                                                                                                        .Keys)).ToList();

      // The rows to delete are rebuilt from type and SubType alone with empty content, rather than
      // being taken from the loaded rows.
      await connection.DeleteAllAsync(metadataToBeDeleted.Select(
                                                                 key =>
                                                                 new MetadataInformation(MetadataType.ServerProperty,
                                                                                         Enumerable.Empty<DomainEntity.Property.ServerProperty>(),
                                                                                         key)));
    }

    public async Task StoreApps(DomainEntity.AppsJson apps)
    {
      MetadataInformation appsMetadataInformation = new MetadataInformation(MetadataType.Apps, apps);
      await StoreMetadataInformation(appsMetadataInformation);
    }

    public async Task StoreServerVersionInformation(DomainEntity.ServerVersionInformation serverVersionInformation)
    {
      MetadataInformation userSelfMetadataInformation = new MetadataInformation(MetadataType.ServerVersion, serverVersionInformation);
      await StoreMetadataInformation(userSelfMetadataInformation);
    }

    public async Task StoreUsers(DomainEntity.PermissionOwnerList<DomainEntity.UserObject> users)
    {
      MetadataInformation usersMetadataInformation = new MetadataInformation(MetadataType.Users, users);
      await StoreMetadataInformation(usersMetadataInformation);
    }

    /// <summary>
    /// Stored under WITH_OBJECT_TYPES_POSTFIX, so this full list has its own row, the one GetUsers
    /// filters when given object type names; the plain list from StoreUsers is left untouched. The
    /// Groups and Resources variants below work the same way.
    /// </summary>
    public async Task StoreUsersWithObjectTypes(DomainEntity.PermissionOwnerList<DomainEntity.UserObject> users)
    {
      MetadataInformation usersMetadataInformation = new MetadataInformation(MetadataType.Users, users, WITH_OBJECT_TYPES_POSTFIX);
      await StoreMetadataInformation(usersMetadataInformation);
    }

    public async Task StoreGroups(DomainEntity.PermissionOwnerList<DomainEntity.GroupObject> groups)
    {
      MetadataInformation groupsMetadataInformation = new MetadataInformation(MetadataType.Groups, groups);
      await StoreMetadataInformation(groupsMetadataInformation);
    }

    public async Task StoreGroupsWithObjectTypes(DomainEntity.PermissionOwnerList<DomainEntity.GroupObject> groups)
    {
      MetadataInformation groupsMetadataInformation = new MetadataInformation(MetadataType.Groups, groups, WITH_OBJECT_TYPES_POSTFIX);
      await StoreMetadataInformation(groupsMetadataInformation);
    }

    public async Task StoreResources(DomainEntity.PermissionOwnerList<DomainEntity.ResourceObject> resources)
    {
      MetadataInformation resourcesMetadataInformation = new MetadataInformation(MetadataType.Resources, resources);
      await StoreMetadataInformation(resourcesMetadataInformation);
    }

    public async Task StoreResourcesWithObjectTypes(DomainEntity.PermissionOwnerList<DomainEntity.ResourceObject> resources)
    {
      MetadataInformation resourcesMetadataInformation = new MetadataInformation(MetadataType.Resources, resources, WITH_OBJECT_TYPES_POSTFIX);
      await StoreMetadataInformation(resourcesMetadataInformation);
    }

    public async Task StoreScriptLibraries(DomainEntity.Scripting.ScriptLibraryList scriptLibraryList, string scriptBundleRef)
    {
      MetadataInformation dynamicConditionMetadataInformation = new MetadataInformation(MetadataType.ScriptLibraries, scriptLibraryList, scriptBundleRef);
      await StoreMetadataInformation(dynamicConditionMetadataInformation);
    }

    /// <summary>
    /// All Store methods write through this one InsertOrReplaceAsync call on the shared connection;
    /// whether an earlier row is replaced depends on how MetadataInformation is keyed.
    /// </summary>
    private async Task StoreMetadataInformation(MetadataInformation metadataInformation)
    {
      await (await _lazyConnection.Value).InsertOrReplaceAsync(metadataInformation);
    }

    /// <summary>
    /// Deletes every stored credential row and leaves the metadata rows alone.
    /// </summary>
    public async Task ClearLoginData()
    {
      ISQLiteConnectionWrapper connection = await _lazyConnection.Value;
      await connection.DeleteAllAsync<SerializedCredentials>();
    }

    public async Task StorePublicHolidays(DomainEntity.PublicHolidayCollection publicHolidays)
    {
      MetadataInformation info = new MetadataInformation(MetadataType.PublicHolidays, publicHolidays);
      await StoreMetadataInformation(info);
    }

    public async Task RemoveApps()
    {
      await RemoveByMetaDataType(MetadataType.Apps);
    }

    public async Task RemoveSchema(DomainEntity.ObjectTypeName objectTypeName)
    {
      await RemoveByMetaDataType(MetadataType.Schema, objectTypeName);
    }

    /// <summary>
    /// Removes both rows kept for one object type, the same pair that CleanNotStoredMetadata drops
    /// for types that are no longer present.
    /// </summary>
    public async Task ClearObjectTypeName(DomainEntity.ObjectTypeName objectTypeName)
    {
      await RemoveSchema(objectTypeName);
      await RemoveDescription(objectTypeName);
    }

    public async Task RemoveDescription(DomainEntity.ObjectTypeName objectTypeName)
    {
      await RemoveByMetaDataType(MetadataType.DataObjectDescription, objectTypeName);
    }

    public async Task RemoveUsers()
    {
      // Matches only the empty SubType, so the with-object-types users row stays; the same holds
      // for RemoveGroups and RemoveResources.
      await RemoveByMetaDataType(MetadataType.Users);
    }

    public async Task RemoveGroups()
    {
      await RemoveByMetaDataType(MetadataType.Groups);
    }

    public async Task RemoveResources()
    {
      await RemoveByMetaDataType(MetadataType.Resources);
    }

    public async Task RemoveAddressFieldRelations()
    {
      await RemoveByMetaDataType(MetadataType.AddressFieldRelation);
    }

    public async Task RemoveGeneralSettings()
    {
      await RemoveByMetaDataType(MetadataType.Settings, "GeneralSettings");
    }

    public async Task RemoveDossierSettings()
    {
      await RemoveByMetaDataType(MetadataType.Settings, "DossierSettings");
    }

    public async Task RemoveSmartSearchSettings()
    {
      await RemoveByMetaDataType(MetadataType.Settings, "SmartSearchSettings");
    }

    public async Task RemoveUserSelf()
    {
      await RemoveByMetaDataType(MetadataType.UserSelf);
    }

    public async Task RemoveTags()
    {
      await RemoveByMetaDataType(MetadataType.Tags);
    }

    public async Task RemovePublicHolidays()
    {
      await RemoveByMetaDataType(MetadataType.PublicHolidays);
    }

    public async Task RemoveScriptLibraries(string scriptBundleRef)
    {
      await RemoveByMetaDataType(MetadataType.ScriptLibraries, scriptBundleRef);
    }

    public async Task RemoveServerVersionInformation()
    {
      await RemoveByMetaDataType(MetadataType.ServerVersion);
    }

    /// <summary>
    /// Deletes the rows whose type and SubType both match exactly; with the empty default, rows of
    /// the same type stored under any other SubType are kept.
    /// </summary>
    private async Task RemoveByMetaDataType(MetadataType metaDataType, string subtype = "")
    {
      ISQLiteConnectionWrapper connection = await _lazyConnection.Value;
      Expression<Func<MetadataInformation, bool>> delete = metaData => metaData.Type == metaDataType && metaData.SubType == subtype;
      await connection.DeleteAsync(delete);
    }

    /// <summary>
    /// Ordinal, case-insensitive equality, so "Abc" and "aBC" compare equal.
    /// </summary>
    private static bool Like(string argument1, string argument2)
    {
      return String.Equals(argument1, argument2, StringComparison.OrdinalIgnoreCase);
    }
  }
}
