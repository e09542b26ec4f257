/*
 * Persists application metadata and per-file key/value information in the metadata SQLite database
 * that the base handler selects. Each public Get method returns a small storage object bound to
 * one metadata kind and sub-key. Those objects fetch a connection only when one of their etag,
 * load, store or remove calls runs, through the handler's connection method passed in as a
 * delegate. Every metadata kind is kept as a MetadataInformation row addressed by its MetadataType
 * and SubType, with serialized content and an ETag column, and static helpers near the end read,
 * write and delete those rows. A single-row load of a missing row throws
 * MetadataNotStoredException, which the composite storages catch or let through by their own
 * rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Crafty;
using LorleRix.DomainEntity.Crafty.Scripting;
using LorleRix.DomainEntity.Crafty.Settings;
using LorleRix.DomainEntity.Description;
using LorleRix.DomainEntity.Property;
using LorleRix.DomainEntity.Schema;
using LorleRix.DomainEntity.Settings;
using DorvaLin.Core.Storage.Common;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using DorvaLin.Core.Storage.Common.SQLite;
using DorvaLin.Core.Storage.Metadata.Models;
using FileInformation = DorvaLin.Core.Storage.Metadata.Models.FileInformation;

namespace DorvaLin.Core.Storage.Metadata
{
    #pragma warning disable RI0316 // Abstraction: The class ''-> It contains to many methods
	/// <summary>
	/// Implements IMetadataDatabaseHandler on top of DatabaseHandlerBase. The storage objects it
	/// returns keep no cached content and go back to the database on every call.
	/// </summary>
	public class MetadataDatabaseHandler : DatabaseHandlerBase, IMetadataDatabaseHandler
	{
		public MetadataDatabaseHandler(ISQLiteDatabaseRepository sqLiteDatabaseRepository)
			: base(sqLiteDatabaseRepository)
		{
			// Hands the base a selector that picks the metadata database from the repository. The
			// connection and database lookups used further down come from the base.
			SelectDatabase(repository => repository.GetMetadataDatabaseAsync());
		}

		/// <summary>
		/// Shared logger, used here only to warn when an object type's schema or description is
		/// missing during a collection load.
		/// </summary>
		private static readonly ILogger Logger = LogManager.Get<MetadataDatabaseHandler>();

		#region IUserMetadataStorageRepository implementation

		public IMetadataStorage<CurrentUserObject> GetUserSelf()
		{
			// No sub-key is passed, so the row is addressed by MetadataType.UserSelf and the
			// default empty SubType.
			return new GenericMetadataStorage<CurrentUserObject>(GetConnectionAsync, MetadataType.UserSelf);
		}

		public IMetadataStorage<PermissionOwnerList<UserObject>> GetUsers()
		{
			return new GenericMetadataStorage<PermissionOwnerList<UserObject>>(GetConnectionAsync, MetadataType.Users);
		}

        /// <summary>
        /// GetUsers uses the empty sub-key, but this storage reads and writes a separate Users row
        /// under the _With_Object_Types sub-key. The two lists and their ETags therefore never
        /// overwrite each other.
        /// </summary>
        public IMetadataStorage<PermissionOwnerList<UserObject>> GetUsersWithForeignAccess(IEnumerable<ObjectTypeName> foreignAccessObjectTypeNames)
        {
            return new PermissionOwnersWithForeignAccessMetadataStorage<UserObject>(GetConnectionAsync, MetadataType.Users, foreignAccessObjectTypeNames);
        }

        public IMetadataStorage<PermissionOwnerList<GroupObject>> GetGroups()
        {
            return new GenericMetadataStorage<PermissionOwnerList<GroupObject>>(GetConnectionAsync, MetadataType.Groups);
        }

        public IMetadataStorage<PermissionOwnerList<GroupObject>> GetGroupsWithForeignAccess(IEnumerable<ObjectTypeName> foreignAccessObjectTypeNames)
        {
            return new PermissionOwnersWithForeignAccessMetadataStorage<GroupObject>(GetConnectionAsync, MetadataType.Groups, foreignAccessObjectTypeNames);
        }

        public IMetadataStorage<PermissionOwnerList<ResourceObject>> GetResources()
        {
            return new GenericMetadataStorage<PermissionOwnerList<ResourceObject>>(GetConnectionAsync, MetadataType.Resources);
        }

        public IMetadataStorage<PermissionOwnerList<ResourceObject>> GetResourcesWithForeignAccess(IEnumerable<ObjectTypeName> foreignAccessObjectTypeNames)
        {
            return new PermissionOwnersWithForeignAccessMetadataStorage<ResourceObject>(GetConnectionAsync, MetadataType.Resources, foreignAccessObjectTypeNames);
        }
        
        /// <summary>
        /// Stores a permission-owner list in its own row. On load it keeps only owners for which
        /// HasRightForObjectType returns true for the object type names captured at construction.
        /// </summary>
        private class PermissionOwnersWithForeignAccessMetadataStorage<TPermissionOwner> : IMetadataStorage<PermissionOwnerList<TPermissionOwner>>
            where TPermissionOwner : IPermissionObject
        {
            /// <summary>
            /// Used as the SubType of every row this class touches, which keeps it apart from the
            /// empty-keyed row that GenericMetadataStorage uses for the same MetadataType.
            /// </summary>
            private const string WITH_OBJECT_TYPES_POSTFIX = "_With_Object_Types";

            private readonly GetConnectionDelegate _getConnectionDelegate;
            private readonly MetadataType _type;
            private readonly IReadOnlyCollection<ObjectTypeName> _foreignAccessObjectTypeNames;

            public PermissionOwnersWithForeignAccessMetadataStorage(GetConnectionDelegate getConnectionDelegate, MetadataType metadataType, IEnumerable<ObjectTypeName> foreignAccessObjectTypeNames)
            {
                _getConnectionDelegate = getConnectionDelegate;
                _type = metadataType;
                _foreignAccessObjectTypeNames = foreignAccessObjectTypeNames.ToReadOnlyCollectionOrSelf();
            }

            /// <summary>
            /// Throws MetadataNotStoredException when this row has never been stored, even if the
            /// plain list for the same type exists.
            /// </summary>
            public async Task<string> LoadEtagAsync()
            {
                var connection = await _getConnectionDelegate();
                return await LoadMetadataEtagAsync(connection, _type, WITH_OBJECT_TYPES_POSTFIX);
            }

            public async Task<PermissionOwnerList<TPermissionOwner>> LoadAsync()
            {
                var connection = await _getConnectionDelegate();
                var metadataCollection = await LoadMetadataAsync<PermissionOwnerList<TPermissionOwner>>(connection, _type, WITH_OBJECT_TYPES_POSTFIX);
                // Filtering builds a new PermissionOwnerList, so the stored row's ETag is copied
                // across explicitly. Two storages asking for different object types therefore
                // report the same ETag for the same row.
                return new PermissionOwnerList<TPermissionOwner>(metadataCollection.Where(permissionOwner => permissionOwner.HasRightForObjectType(_foreignAccessObjectTypeNames))) { ETag = metadataCollection.ETag };
            }

            public async Task StoreAsync(PermissionOwnerList<TPermissionOwner> metadata)
            {
                var connection = await _getConnectionDelegate();
                // Writes the list exactly as given. Filtering happens only on load, so the stored
                // row can hold owners that a later load drops.
                await StoreMetadataAsync(connection, metadata, _type, WITH_OBJECT_TYPES_POSTFIX);
            }

            public async Task RemoveAsync()
            {
                var connection = await _getConnectionDelegate();
                await RemoveMetadataAsync(connection, _type, WITH_OBJECT_TYPES_POSTFIX);
            }
        }

        #endregion

        #region IMetadataMetadataStorageRepository implementation

        public IMetadataStorage<Schema> GetSchema(ObjectTypeName objectTypeName)
        {
            // Schema and description rows use the object type name as SubType. The collection
            // storage from GetMetadata reads and writes these same rows, so both views share data.
            return new GenericMetadataStorage<Schema>(GetConnectionAsync, MetadataType.Schema, objectTypeName);
        }

        public IMetadataStorage<DataObjectDescription> GetDescription(ObjectTypeName objectTypeName)
        {
            return new GenericMetadataStorage<DataObjectDescription>(GetConnectionAsync, MetadataType.DataObjectDescription, objectTypeName);
        }
        
        #endregion

        #region IEntityMetadataStorageRepository implementation

        public IMetadataStorage<ObjectTypeMetadataCollection> GetMetadata(IEnumerable<ObjectTypeName> objectTypeNames)
        {
            return new ObjectTypeMetadataCollectionMetadataStorage(GetConnectionAsync, objectTypeNames);
        }
        
        /// <summary>
        /// Combines the Schema row and the DataObjectDescription row of several object types into
        /// one ObjectTypeMetadataCollection, with each row keyed by the object type name as
        /// SubType.
        /// </summary>
        private class ObjectTypeMetadataCollectionMetadataStorage : IMetadataStorage<ObjectTypeMetadataCollection>
        {
            private readonly GetConnectionDelegate _getConnectionDelegate;
            private readonly IReadOnlyCollection<ObjectTypeName> _objectTypeNames;

            public ObjectTypeMetadataCollectionMetadataStorage(GetConnectionDelegate getConnectionDelegate, IEnumerable<ObjectTypeName> objectTypeNames)
            {
                _getConnectionDelegate = getConnectionDelegate;
                _objectTypeNames = objectTypeNames.ToReadOnlyCollectionOrSelf();
            }

            /// <summary>
            /// Returns the first non-empty ETag it finds, trying each type's schema and then its
            /// description, in order. It throws MetadataNotStoredException only when no type yields
            /// one. Example: for types A and B, where A has no rows and B's schema has ETag x, both
            /// lookups for A throw and are swallowed, and then x is returned.
            /// </summary>
            public async Task<string> LoadEtagAsync()
            {
                // With no object types there is nothing to look up, so null is returned instead of
                // throwing.
                if (!_objectTypeNames.Any())
                {
                    return null;
                }

                var connection = await _getConnectionDelegate();
                foreach (var objectTypeName in _objectTypeNames)
                {
                    try
                    {
                        var schemaResult = await LoadMetadataEtagAsync(connection, MetadataType.Schema, objectTypeName);
                        if (!string.IsNullOrEmpty(schemaResult))
                        {
                            return schemaResult;
                        }
                    }
                    catch (MetadataNotStoredException)
                    {
                    }
                    try
                    {
                        var dataObjectDescriptionResult = await LoadMetadataEtagAsync(connection, MetadataType.DataObjectDescription, objectTypeName);
                        if (!string.IsNullOrEmpty(dataObjectDescriptionResult))
                        {
                            return dataObjectDescriptionResult;
                        }
                    }
                    catch (MetadataNotStoredException)
                    {
                    }
                }

                throw new MetadataNotStoredException();
            }

            /// <summary>
            /// Builds the collection one type at a time. A type missing either row is logged and
            /// left out, and the call fails only when no type could be loaded at all.
            /// </summary>
            public async Task<ObjectTypeMetadataCollection> LoadAsync()
            {
                var connection = await _getConnectionDelegate();
                var metadataCollection = new ObjectTypeMetadataCollection();
                foreach (var objectTypeName in _objectTypeNames)
                {
                    try
                    {
                        var schema = await LoadMetadataAsync<Schema>(connection, MetadataType.Schema, objectTypeName);

                        // The description is loaded after the schema inside the same try. A type
                        // that has a schema but no description is therefore skipped entirely
                        // rather than added half-filled.
                        var description = await LoadMetadataAsync<DataObjectDescription>(connection, MetadataType.DataObjectDescription, objectTypeName);
                        // Writes the lookup key onto the description, so its name matches the key
                        // even if the stored content carried a different or empty name.
                        description.ObjectTypeName = objectTypeName;

                        var objectTypeMetadata = new ObjectTypeMetadata(schema, description);

                        metadataCollection[objectTypeName] = objectTypeMetadata;
                        // The collection ETag comes from the first schema that loads, and later
                        // schemas' ETags are not compared. StoreAsync writes one shared ETag to
                        // every row, so these normally agree.
                        if (string.IsNullOrWhiteSpace(metadataCollection.ETag))
                        {
                            metadataCollection.ETag = schema.ETag;
                        }
                    }
                    catch (MetadataNotStoredException)
                    {
                        // If we have Metadata loaded for one Dataobject... just continue
                        Logger.Warn($"Metadata was not found for {objectTypeName} in database.");
                    }
                }

                if (!metadataCollection.ObjectTypeNames.Any())
                {
                    // If we have no Metadata loaded... throw an exception
                    throw new MetadataNotStoredException();
                }

                return metadataCollection;
            }

            /// <summary>
            /// Writes both rows for every type in the collection, then deletes the Schema and
            /// DataObjectDescription rows of every type the collection lacks. After a store the
            /// database holds exactly the collection's types, whatever name list this storage was
            /// created with.
            /// </summary>
            public async Task StoreAsync(ObjectTypeMetadataCollection metadata)
            {
                var connection = await _getConnectionDelegate();
                var objectTypeMetadataEnumerable = metadata.ObjectTypeNames.Select(objectTypeName => metadata[objectTypeName]);
                foreach (var objectTypeMetadata in objectTypeMetadataEnumerable)
                {
                    // Actually there should only be one ETag inside the app...
                    // but the Schema and DataObjectDescription Request used to got asked in the same time... so they could have different ETag's
                    // Only the Schema has an ETag yet...so we override the ETag for the DataObjectDescription, to use it for the inside
                    objectTypeMetadata.Description.ETag = metadata.ETag;
                    // The schema row gets the same collection ETag. LoadAsync and LoadEtagAsync
                    // then report it no matter which type they reach first.
                    objectTypeMetadata.Schema.ETag = metadata.ETag;

                    // Rows are keyed by the ObjectTypeName carried inside each schema and
                    // description, not by the collection's own key. The two must agree for the
                    // cleanup below to keep these rows.
                    await StoreMetadataAsync(connection, objectTypeMetadata.Schema, MetadataType.Schema, objectTypeMetadata.Schema.ObjectTypeName);
                    await StoreMetadataAsync(connection, objectTypeMetadata.Description, MetadataType.DataObjectDescription, objectTypeMetadata.Description.ObjectTypeName);
                }
                await CleanNotStoredMetadata(connection, metadata);
            }

            /// <summary>
            /// Reads all Schema and DataObjectDescription rows, converts their sub-keys to object
            /// type names, and removes both kinds of row for each name absent from the collection.
            /// Example: rows exist for A, B and C and the collection holds A and B, so both C rows
            /// are deleted.
            /// </summary>
            private async Task CleanNotStoredMetadata(ISQLiteConnectionWrapper connection, ObjectTypeMetadataCollection metadataCollection)
            {
                var unstoredTypes = (await connection.Table<MetadataInformation>()
                                                   .Where(metadataInformation => metadataInformation.Type == MetadataType.Schema ||
                                                                                 metadataInformation.Type == MetadataType.DataObjectDescription)
                                                   .ToListAsync())
                                                   .Select(metadataInformation => (ObjectTypeName)metadataInformation.SubType)
                                                   .Distinct()
                                                   .Except(metadataCollection.ObjectTypeNames)
                                                   .ToList();
                foreach (var unstoredType in unstoredTypes)
                {
                    await RemoveMetadataAsync(connection, MetadataType.Schema, unstoredType);
                    await RemoveMetadataAsync(connection, MetadataType.DataObjectDescription, unstoredType);
                }
            }

            /// <summary>
            /// Deletes only the types this storage was created with, whereas StoreAsync's cleanup
            /// works from the collection being stored.
            /// </summary>
            public async Task RemoveAsync()
            {
                var connection = await _getConnectionDelegate();

                foreach (var objectTypeName in _objectTypeNames)
                {
                    await RemoveMetadataAsync(connection, MetadataType.Schema, objectTypeName);
                    await RemoveMetadataAsync(connection, MetadataType.DataObjectDescription, objectTypeName);
                }
            }
        }

        #endregion

        #region IAddressMetadataStorageRepository implementation

        public IMetadataStorage<AddressFieldRelationList> GetAddressFieldRelations()
        {
            return new GenericMetadataStorage<AddressFieldRelationList>(GetConnectionAsync, MetadataType.AddressFieldRelation);
        }

        #endregion
        
        #region ISyncMetadataStorageRepository implementation

        /// <summary>
        /// Kept per object type. The type name is the SubType, so each type has its own SyncInfo
        /// row and ETag.
        /// </summary>
        public IMetadataStorage<SyncInfo> GetSyncInfo(ObjectTypeName objectTypeName)
        {
            return new GenericMetadataStorage<SyncInfo>(GetConnectionAsync, MetadataType.SyncInfo, objectTypeName);
        }

        #endregion

        #region ITagMetadataStorageRepository implementation

        public IMetadataStorage<TagList> GetTags()
        {
            return new GenericMetadataStorage<TagList>(GetConnectionAsync, MetadataType.Tags);
        }

        #endregion

        #region IServerMetadataStorageRepository implementation

        public IMetadataStorage<ServerVersionInformation> GetServerVersion()
        {
            return new GenericMetadataStorage<ServerVersionInformation>(GetConnectionAsync, MetadataType.ServerVersion);
        }

        public IMetadataStorage<ServerSupportedLanguageList> GetServerLanguages()
        {
            return new GenericMetadataStorage<ServerSupportedLanguageList>(GetConnectionAsync, MetadataType.ServerSupportedLanguages);
        }

        #endregion

        #region ISettingsMetadataStorageRepository implementation

        /// <summary>
        /// All settings objects share MetadataType.Settings and are told apart only by these fixed
        /// sub-key strings. Reusing one string for another settings type would make the two
        /// overwrite each other's row.
        /// </summary>
        public IMetadataStorage<GeneralSettingsObject> GetGeneralSettings()
        {
            return new GenericMetadataStorage<GeneralSettingsObject>(GetConnectionAsync, MetadataType.Settings, "GeneralSettings");
        }

        public IMetadataStorage<DossierSettingsObject> GetDossierSettings()
        {
            return new GenericMetadataStorage<DossierSettingsObject>(GetConnectionAsync, MetadataType.Settings, "DossierSettings");
        }

        public IMetadataStorage<SmartSearchSettingsObject> GetSmartSearchSettings()
        {
            return new GenericMetadataStorage<SmartSearchSettingsObject>(GetConnectionAsync, MetadataType.Settings, "SmartSearchSettings");
        }

        public IMetadataStorage<CurrencySettingsObject> GetCurrencySettings()
        {
            return new GenericMetadataStorage<CurrencySettingsObject>(GetConnectionAsync, MetadataType.Settings, "CurrencySettings");
        }

        public IMetadataStorage<CountrySettingsObject> GetCountrySettings()
        {
            return new GenericMetadataStorage<CountrySettingsObject>(GetConnectionAsync, MetadataType.Settings, "CountrySettings");
        }

        /// <summary>
        /// The requested groups decide what LoadAsync reads and which rows StoreAsync keeps.
        /// </summary>
        public IMetadataStorage<ServerProperties> GetServerProperties(IEnumerable<string> propertyGroups)
        {
            return new ServerPropertiesMetadataStorage(GetConnectionAsync, propertyGroups);
        }

        /// <summary>
        /// Stores server properties as one row per lower-cased property group under
        /// MetadataType.ServerProperty, each row holding that group's properties.
        /// </summary>
        private class ServerPropertiesMetadataStorage : IMetadataStorage<ServerProperties>
        {
            /// <summary>
            /// A Func is used here instead of GetConnectionDelegate. The handler's
            /// GetConnectionAsync method group converts to either.
            /// </summary>
            private readonly Func<Task<ISQLiteConnectionWrapper>> _getConnectionDelegate;
            private readonly IReadOnlyCollection<string> _propertyGroups;

            public ServerPropertiesMetadataStorage(Func<Task<ISQLiteConnectionWrapper>> getConnectionDelegate, IEnumerable<string> propertyGroups)
            {
                _getConnectionDelegate = getConnectionDelegate;
                _propertyGroups = propertyGroups.ToReadOnlyCollectionOrSelf();
            }

            /// <summary>
            /// Returns the ETag of whichever ServerProperty row the query yields first, regardless
            /// of the requested groups. This is representative because StoreAsync gives every row
            /// it keeps the same ETag and deletes all the others.
            /// </summary>
            public async Task<string> LoadEtagAsync()
            {
                var connection = await _getConnectionDelegate();
                var information = await connection.Table<MetadataInformation>()
                                                  .Where(info => info.Type == MetadataType.ServerProperty)
                                                  .FirstOrDefaultAsync();

                if (information == null)
                {
                    throw new MetadataNotStoredException();
                }

                return information.ETag;
            }

            public async Task<ServerProperties> LoadAsync()
            {
                var connection = await _getConnectionDelegate();

                // Group is not mandatory there can be a joker in it
                var propertyList = new List<ServerProperty>();
                // Group names are lower-cased before lookup to match the lower-cased keys
                // StoreAsync writes, so the request's casing does not matter.
                foreach (var group in _propertyGroups)
                {
                    // A group containing '%' goes through LoadAllMetadataAsync, which can return
                    // several rows and yields nothing rather than throwing when none match. Any
                    // other group must have a row, or the MetadataNotStoredException from
                    // LoadMetadataAsync ends the whole load.
                    if (group.Contains('%'))
                    {
                        // Joker syntax MUST BE 'xy%' means all group starting with 'xy'
                        var propertyGroups = await LoadAllMetadataAsync<IEnumerable<ServerProperty>>(connection, MetadataType.ServerProperty, group.ToLowerInvariant());
                        propertyList.AddRange(propertyGroups.SelectMany(properties => properties));
                    }
                    else
                    {
                        var properties = await LoadMetadataAsync<IEnumerable<ServerProperty>>(connection, MetadataType.ServerProperty, group.ToLowerInvariant());
                        propertyList.AddRange(properties);
                    }
                }
                
                // The ETag is read back from the row of the first property's group. With no
                // properties at all it stays null instead of throwing.
                string eTag = null;
                if (propertyList.Any())
                {
                    // The null-conditional keeps a property without a Group from throwing at this
                    // point.
                    var anyGroup = propertyList[0].Group?.ToLowerInvariant();
                    var information = await connection.Table<MetadataInformation>()
                                                      .Where(info => info.Type == MetadataType.ServerProperty &&
                                                                     info.SubType == anyGroup)
                                                      .FirstOrDefaultAsync();
                    eTag = information?.ETag;
                }

                var result = new ServerProperties
                             {
                                 Properties = propertyList.ToArray(),
                                 ETag = eTag
                             };
                return result;
            }

            /// <summary>
            /// Writes a row for each group found in the properties, plus an empty row for each
            /// requested group that has none, then deletes every other ServerProperty row. Example:
            /// with requested groups A and B and properties in groups a and c, rows a, c and an
            /// empty b are written, and any row outside a, b and c is deleted.
            /// </summary>
            public async Task StoreAsync(ServerProperties metadata)
            {
                var connection = await _getConnectionDelegate();

                // Every property must have a Group, because a null one throws when it is
                // lower-cased here.
                var groupedProperties = metadata.Properties
                                                .GroupBy(property => property.Group.ToLowerInvariant())
                                                .ToDictionary(grouping => grouping.Key, grouping => grouping);

                var propertyGroupList = _propertyGroups.Select(group => group.ToLowerInvariant()).ToList();

                // The empty rows matter: a later LoadAsync for such a group finds a row and yields
                // no properties instead of throwing MetadataNotStoredException.
                var storeList = groupedProperties.Select(group => new MetadataInformation(MetadataType.ServerProperty, group.Value, group.Key, metadata.ETag))
                                                 .Concat(propertyGroupList.Except(groupedProperties.Keys).Select(group => new MetadataInformation(MetadataType.ServerProperty, Enumerable.Empty<ServerProperty>(), group, metadata.ETag)));

                await connection.InsertOrReplaceAllAsync(storeList);

                // Remove all that are not mentioned now
                var removeList = (await connection.Table<MetadataInformation>()
                                                  .Where(info => info.Type == MetadataType.ServerProperty)
                                                  .ToListAsync())
                                                .Select(meta => meta.SubType)
                                                .Except(propertyGroupList.Union(groupedProperties.Keys))
                                                .ToList();

                // Clean unstored
                await connection.DeleteAllAsync(removeList.Select(key => new MetadataInformation(MetadataType.ServerProperty, Enumerable.Empty<ServerProperty>(), key, null)));
            }

            /// <summary>
            /// Deletes every ServerProperty row, not only the requested groups.
            /// </summary>
            public async Task RemoveAsync()
            {
                var connection = await _getConnectionDelegate();
                await connection.DeleteAsync<MetadataInformation>(info => info.Type == MetadataType.ServerProperty);
            }
        }

        /// <summary>
        /// The range only filters what LoadAsync returns. All holidays share one row, so StoreAsync
        /// and RemoveAsync always act on the whole list.
        /// </summary>
        public IMetadataStorage<PublicHolidayCollection> GetPublicHolidays(DateTime? start = null, DateTime? end = null)
        {
            return new PublicHolidayCollectionMetadataStorage(GetConnectionAsync, start, end);
        }

        /// <summary>
        /// Keeps every public holiday in a single PublicHolidays row with an empty sub-key.
        /// </summary>
        private class PublicHolidayCollectionMetadataStorage : IMetadataStorage<PublicHolidayCollection>
        {
            private readonly Func<Task<ISQLiteConnectionWrapper>> _getConnectionDelegate;
            private readonly DateTime? _start;
            private readonly DateTime? _end;

            public PublicHolidayCollectionMetadataStorage(Func<Task<ISQLiteConnectionWrapper>> getConnectionDelegate, DateTime? start = null, DateTime? end = null)
            {
                _getConnectionDelegate = getConnectionDelegate;
                _start = start;
                _end = end;
            }

            public async Task<string> LoadEtagAsync()
            {
                var connection = await _getConnectionDelegate();
                return await LoadMetadataEtagAsync(connection, MetadataType.PublicHolidays, string.Empty);
            }

            public async Task<PublicHolidayCollection> LoadAsync()
            {
                var connection = await _getConnectionDelegate();
                var metadataCollection = await LoadMetadataAsync<PublicHolidayCollection>(connection, MetadataType.PublicHolidays, string.Empty);
                // Covers a row whose content deserializes to null. A missing row still throws
                // MetadataNotStoredException from LoadMetadataAsync.
                if (metadataCollection == null)
                {
                    return new PublicHolidayCollection();
                }
                // The range applies only when both ends are set. One open end means no filtering
                // at all, not a half-open range.
                if (!_start.HasValue || !_end.HasValue)
                {
                    return metadataCollection;
                }
                
                // Both bounds are exclusive and compared as raw ticks. Example: a holiday whose
                // Date equals start or end exactly is dropped.
                return new PublicHolidayCollection(metadataCollection.Where(p => p.Date.Ticks > _start.Value.Ticks && p.Date.Ticks < _end.Value.Ticks).ToList());
            }

            public async Task StoreAsync(PublicHolidayCollection metadata)
            {
                var connection = await _getConnectionDelegate();
                await StoreMetadataAsync(connection, metadata, MetadataType.PublicHolidays, string.Empty);
            }

            public async Task RemoveAsync()
            {
                var connection = await _getConnectionDelegate();
                await RemoveMetadataAsync(connection, MetadataType.PublicHolidays, string.Empty);
            }
        }

        #endregion

        #region ICraftyAppMetadataRepository implementation

        public IMetadataStorage<AppsJson> GetApps()
        {
            return new GenericMetadataStorage<AppsJson>(GetConnectionAsync, MetadataType.Apps);
        }

        /// <summary>
        /// Each script bundle has its own row, keyed by the bundle reference as SubType.
        /// </summary>
        public IMetadataStorage<CraftyScriptBundle> GetCraftyScriptBundle(string scriptBundleRef)
        {
            return new GenericMetadataStorage<CraftyScriptBundle>(GetConnectionAsync, MetadataType.CraftyScriptBundle, scriptBundleRef);
        }

        public IMetadataStorage<CraftyAppSettingSchemas> GetCraftyAppSettingSchemas()
        {
            return new GenericMetadataStorage<CraftyAppSettingSchemas>(GetConnectionAsync, MetadataType.CraftyAppSettingSchemas);
        }

        public IMetadataStorage<CraftyAppSettingValues> GetEffectiveCraftyAppSettings(string appId)
        {
            // Setting values are kept per app id as SubType, separate from the single row of
            // setting schemas.
            return new GenericMetadataStorage<CraftyAppSettingValues>(GetConnectionAsync, MetadataType.EffectiveCraftyAppSettings, appId);
        }

        #endregion

        /// <summary>
        /// Connection-fetching signature shared by the storage classes; the handler's
        /// GetConnectionAsync method group is passed wherever one is needed.
        /// </summary>
        private delegate Task<ISQLiteConnectionWrapper> GetConnectionDelegate();

        #region Helper Methods

        /// <summary>
        /// Finds the row for the type and sub-key and returns its ETag column without deserializing
        /// the content. A missing row throws MetadataNotStoredException, while a stored row with a
        /// null ETag returns null.
        /// </summary>
        private static async Task<string> LoadMetadataEtagAsync(ISQLiteConnectionWrapper connection, MetadataType type, string subtype)
        {
            var information = await connection.Table<MetadataInformation>()
                                              .Where(metaData => metaData.Type == type &&
                                                                 metaData.SubType == subtype)
                                              .FirstOrDefaultAsync();

            if (information == null)
            {
                throw new MetadataNotStoredException();
            }

            return information.ETag;
        }

        /// <summary>
        /// Performs the same lookup as LoadMetadataEtagAsync, then deserializes Content to
        /// TMetadata. When the result is an IETagObject, the row's ETag column overwrites any ETag
        /// held inside the serialized content.
        /// </summary>
        private static async Task<TMetadata> LoadMetadataAsync<TMetadata>(ISQLiteConnectionWrapper connection, MetadataType type, string subtype)
        {
            var information = await connection.Table<MetadataInformation>()
                                              .Where(metaData => metaData.Type == type &&
                                                                 metaData.SubType == subtype)
                                              .FirstOrDefaultAsync();

            if (information == null)
            {
                throw new MetadataNotStoredException();
            }

            var metadata = EntityJsonConverter.Deserialize<TMetadata>(information.Content);

            var etagObject = metadata as IETagObject;
            if (etagObject != null)
            {
                etagObject.ETag = information.ETag;
            }

            return metadata;
        }

        /// <summary>
        /// Returns every row of the type whose SubType passes Like, and an empty sequence rather
        /// than an exception when none do. The Select is lazy, so each row is deserialized only
        /// when the result is enumerated.
        /// </summary>
        private static async Task<IEnumerable<T>> LoadAllMetadataAsync<T>(ISQLiteConnectionWrapper connection, MetadataType type, string subType = "")
        {
            var list = await connection.Table<MetadataInformation>()
                                       .Where(metadata => metadata.Type == type && Like(metadata.SubType, subType))
                                       .ToListAsync();

            return list.Select(DeserializeMetadata<T>);
        }

        /// <summary>
        /// Wraps the metadata in a MetadataInformation for the type and sub-key and uses
        /// InsertOrReplace, so an existing row with the same primary key is replaced. None of the
        /// calls here pass an etag.
        /// </summary>
        private static async Task StoreMetadataAsync<TMetadata>(ISQLiteConnectionWrapper connection, TMetadata metadata, MetadataType type, string subtype, string etag = null)
        {
            var entity = new MetadataInformation(type, metadata, subtype, etag);
            await connection.InsertOrReplaceAsync(entity);
        }

        /// <summary>
        /// Deletes the rows matching both the type and the sub-key.
        /// </summary>
        private static async Task RemoveMetadataAsync(ISQLiteConnectionWrapper connection, MetadataType type, string subtype)
        {
            await connection.DeleteAsync<MetadataInformation>(metaData => metaData.Type == type &&
                                                                          metaData.SubType == subtype);
        }

        /// <summary>
        /// Row-to-object step used by LoadAllMetadataAsync, with the same ETag copy that
        /// LoadMetadataAsync performs.
        /// </summary>
        private static TMetadata DeserializeMetadata<TMetadata>(MetadataInformation metadataInformation)
        {
            var deserialize = EntityJsonConverter.Deserialize<TMetadata>(metadataInformation.Content);
            var etagObj = deserialize as IETagObject;
            if (etagObj != null)
            {
                etagObj.ETag = metadataInformation.ETag;
            }

            return deserialize;
        }

        /// <summary>
        /// Default storage for kinds held in one row: each call forwards to the shared helpers with
        /// a fixed type and sub-key. Loading or asking for the ETag before any store therefore
        /// throws MetadataNotStoredException.
        /// </summary>
        private class GenericMetadataStorage<TMetadata> : IMetadataStorage<TMetadata> where TMetadata : class, IETagObject
        {
            private readonly GetConnectionDelegate _getConnectionDelegate;
            private readonly MetadataType _type;
            private readonly string _subType;

            /// <summary>
            /// The empty default sub-key is what the Get methods that pass no sub-key rely on.
            /// </summary>
            public GenericMetadataStorage(GetConnectionDelegate getConnectionDelegate, MetadataType metadataType, string subType = "")
            {
                _getConnectionDelegate = getConnectionDelegate;
                _type = metadataType;
                _subType = subType;
            }

            public async Task<string> LoadEtagAsync()
            {
                var connection = await _getConnectionDelegate();
                return await LoadMetadataEtagAsync(connection, _type, _subType);
            }

            public async Task<TMetadata> LoadAsync()
            {
                var connection = await _getConnectionDelegate();
                return await LoadMetadataAsync<TMetadata>(connection, _type, _subType);
            }

            public async Task StoreAsync(TMetadata metadata)
            {
                var connection = await _getConnectionDelegate();
                await StoreMetadataAsync(connection, metadata, _type, _subType);
            }

            public async Task RemoveAsync()
            {
                var connection = await _getConnectionDelegate();
                await RemoveMetadataAsync(connection, _type, _subType);
            }
        }

        #endregion

        private static bool Like(string argument1, string argument2)
        {
            // Ordinal, case-insensitive equality of the two strings; two nulls compare equal.
            return string.Equals(argument1, argument2, StringComparison.OrdinalIgnoreCase);
        }


        /// <summary>
        /// Saves one value per file and key, using the file's path relative to the database file as
        /// the row's path. If the relative path cannot be built, nothing is stored and no error is
        /// raised.
        /// </summary>
        public async Task StoreFileInformation(string path, string key, string value)
        {
            var db = await GetDatabaseAsync();
            var additionalFileInformationFile = GetRelativePath(db.Path, path);
            if (additionalFileInformationFile == null)
            {
                return;
            }

            await db.Connection.InsertOrReplaceAsync(new FileInformation(additionalFileInformationFile, key, value));
        }

        /// <summary>
        /// Returns null both when the path cannot be made relative and when no row matches, so
        /// callers cannot tell the two cases apart.
        /// </summary>
        public async Task<string> GetFileInformation(string path, string key)
        {
            var db = await GetDatabaseAsync();
            var additionalFileInformationFile = GetRelativePath(db.Path, path);
            if (additionalFileInformationFile == null)
            {
                return null;
            }

            var additionalFileInformation = await db.Connection.Table<FileInformation>()
                                                    .Where(info => info.Path == additionalFileInformationFile && info.Key == key)
                                                    .FirstOrDefaultAsync();

            return additionalFileInformation?.Value;
        }

        /// <summary>
        /// Does nothing when the path cannot be made relative. It maps paths the same way
        /// StoreFileInformation does, so both address the same row.
        /// </summary>
        public async Task RemoveFileInformation(string path, string key)
        {
            var db = await GetDatabaseAsync();
            var additionalFileInformationFile = GetRelativePath(db.Path, path);

            if (additionalFileInformationFile == null)
            {
                return;
            }

            await db.Connection.DeleteAsync<FileInformation>(info => info.Path == additionalFileInformationFile && info.Key == key);
        }

        /// <summary>
        /// Expresses path relative to root's directory through Uri.MakeRelativeUri, so the result
        /// uses forward slashes. Example: root C:\data\meta.db and path C:\data\files\a.txt give
        /// files/a.txt. Any exception, such as one from a string Uri cannot parse, yields null.
        /// </summary>
        private string GetRelativePath(string root, string path)
        {
            try
            {
                return new Uri(root).MakeRelativeUri(new Uri(path)).OriginalString;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
    #pragma warning restore RI0316 // Abstraction
}
