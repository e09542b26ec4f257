/*
 * Maps each kind of cached metadata (users, groups, resources, schemas, descriptions, settings,
 * server properties, app data and so on) to rows in the metadata database, keyed by a MetadataType
 * plus a subtype string. Each public Get method returns a small storage object that remembers its
 * type and subtype; every load, store, remove or ETag call on it resolves the database connection
 * afresh through GetConnectionAsync. Most storages delegate to the shared static helpers at the
 * bottom, which query, serialize or delete rows. Loads throw MetadataNotStoredException when no
 * row exists, and a loaded object's ETag is taken from the row rather than from its serialized
 * content. A few specialised storages filter, merge or fan out across several rows.
 */
using VelreRa.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Crafty;
using LorleRix.DomainEntity.Crafty.Scripting;
using LorleRix.DomainEntity.Crafty.Settings;
using LorleRix.DomainEntity.Description;
using LorleRix.DomainEntity.Property;
using LorleRix.DomainEntity.Schema;
using LorleRix.DomainEntity.Settings;
using LorleRix.DomainEntity.Tagging;
using DorvaLin.Core.Storage.Common;
using DorvaLin.Core.Storage.Databases;
using DorvaLin.Core.Storage.Metadata.Storage.Database.Models;
using System.Threading.Tasks;

namespace DorvaLin.Core.Storage.Metadata.Storage
{
    internal class MetadataStorageRepository : IMetadataStorageRepository
    {
        /// <summary>
        /// Source of the metadata database; it is asked for the database on every operation, not
        /// once at construction.
        /// </summary>
        private readonly IDatabaseRepository _databaseRepository;

        /// <summary>
        /// Signature shared by the storage classes so they can fetch a connection lazily;
        /// GetConnectionAsync is passed to them as a method group.
        /// </summary>
        private delegate Task<IDatabaseConnection> GetConnectionDelegate();

        public MetadataStorageRepository(IDatabaseRepository databaseRepository)
        {
            _databaseRepository = databaseRepository;
        }

        /// <summary>
        /// Awaits the metadata database on each call and hands back its connection, so a storage
        /// created early still uses whatever database the repository returns at the time it is
        /// used.
        /// </summary>
        private async Task<IDatabaseConnection> GetConnectionAsync()
        {
            IDatabase database = await _databaseRepository.GetMetadataDatabaseAsync();
            return database.Connection;
        }

        public IMetadataStorage<CurrentUserObject> GetUserSelf()
        {
            // Subtype defaults to the empty string, so this single-row entry is keyed by its
            // MetadataType alone.
            return new GenericMetadataStorage<CurrentUserObject>(GetConnectionAsync, MetadataType.UserSelf);
        }

        public IMetadataStorage<PermissionOwnerList<UserObject>> GetUsers()
        {
            return new GenericMetadataStorage<PermissionOwnerList<UserObject>>(GetConnectionAsync, MetadataType.Users);
        }

        public IMetadataStorage<PermissionOwnerList<UserObject>> GetUsersWithForeignAccess(
            IEnumerable<ObjectTypeName> foreignAccessObjectTypeNames)
        {
            // Uses MetadataType.Users but a different subtype, so this filtered view is stored in
            // its own row beside the plain user list from GetUsers.
            return new PermissionOwnersWithForeignAccessMetadataStorage<UserObject>(GetConnectionAsync, MetadataType.Users, foreignAccessObjectTypeNames);
        }

        public IMetadataStorage<PermissionOwnerList<GroupObject>> GetGroups()
        {
            return new GenericMetadataStorage<PermissionOwnerList<GroupObject>>(GetConnectionAsync, MetadataType.Groups);
        }

        public IMetadataStorage<PermissionOwnerList<GroupObject>> GetGroupsWithForeignAccess(
                        IEnumerable<ObjectTypeName> foreignAccessObjectTypeNames)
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
        /// Stores a permission-owner list under the same MetadataType as the plain list but with a
        /// fixed subtype suffix, and filters the list on load down to owners that have a right for
        /// the given foreign object types.
        /// </summary>
        private class PermissionOwnersWithForeignAccessMetadataStorage<TPermissionOwner> :
                        IMetadataStorage<PermissionOwnerList<TPermissionOwner>> where
                        TPermissionOwner : IPermissionObject
        {
            /// <summary>
            /// Used as the whole subtype, which keeps these rows apart from the unfiltered lists
            /// stored with an empty subtype.
            /// </summary>
            private const string WITH_OBJECT_TYPES_POSTFIX = "_With_Object_Types";
            private readonly GetConnectionDelegate _getConnectionDelegate;
            private readonly MetadataType _type;
            private readonly IReadOnlyCollection<ObjectTypeName> _foreignAccessObjectTypeNames;

            public PermissionOwnersWithForeignAccessMetadataStorage( GetConnectionDelegate getConnectionDelegate,
                            MetadataType metadataType, IEnumerable<ObjectTypeName> foreignAccessObjectTypeNames)
            {
                _getConnectionDelegate = getConnectionDelegate;
                _type = metadataType;
                // The object type names are kept for HasForeignAccess, which is checked against
                // every loaded owner.
                _foreignAccessObjectTypeNames = foreignAccessObjectTypeNames.ToReadOnlyCollectionOrSelf();
            }

            public async Task<string> LoadEtagAsync()
            {
                IDatabaseConnection databaseConnection = await _getConnectionDelegate();
                return await LoadMetadataEtagAsync(databaseConnection, _type, WITH_OBJECT_TYPES_POSTFIX);
            }

            public async Task<PermissionOwnerList<TPermissionOwner>> LoadAsync()
            {
                IDatabaseConnection databaseConnection = await _getConnectionDelegate();

                PermissionOwnerList<TPermissionOwner> loadedPermissionOwners = await
                                        LoadMetadataAsync<PermissionOwnerList<TPermissionOwner>>(databaseConnection, _type, WITH_OBJECT_TYPES_POSTFIX);

                // Filtering happens only here, on load; StoreAsync writes the list it is given
                // unchanged, so the stored row may hold owners that a later load drops.
                var permissionOwners = new PermissionOwnerList<TPermissionOwner>(
                                        loadedPermissionOwners.Where(HasForeignAccess));
                // The new list is built from the filtered owners and does not carry an ETag of its
                // own, so the ETag read from the stored row is copied across.
                permissionOwners.ETag = loadedPermissionOwners.ETag;
                return permissionOwners;
            }

            public async Task StoreAsync(PermissionOwnerList<TPermissionOwner> metadata)
            {
                IDatabaseConnection databaseConnection = await _getConnectionDelegate();
                await StoreMetadataAsync(databaseConnection, metadata, _type, WITH_OBJECT_TYPES_POSTFIX);
            }

            public async Task RemoveAsync()
            {
                IDatabaseConnection databaseConnection = await _getConnectionDelegate();
                await RemoveMetadataAsync(databaseConnection, _type, WITH_OBJECT_TYPES_POSTFIX);
            }

            private bool HasForeignAccess(TPermissionOwner permissionOwner)
            {
                // Whether an owner passes depends on HasRightForObjectType, evaluated against the
                // whole collection of foreign object type names.
                return permissionOwner.HasRightForObjectType(_foreignAccessObjectTypeNames);
            }
        }

        public IMetadataStorage<Schema> GetSchema(ObjectTypeName objectTypeName)
        {
            // The object type name becomes the subtype, so each object type has its own schema
            // row.
            return new GenericMetadataStorage<Schema>(GetConnectionAsync, MetadataType.Schema, (string) objectTypeName);
        }

        public IMetadataStorage<DataObjectDescription> GetDescription(ObjectTypeName objectTypeName)
        {
            return new DescriptionMetadataStorage(GetConnectionAsync, objectTypeName);
        }

        /// <summary>
        /// Reads and writes a description like any generic storage, but stamps the requested object
        /// type name onto the result after loading.
        /// </summary>
        private class DescriptionMetadataStorage : GenericMetadataStorage<DataObjectDescription>
        {
            private readonly ObjectTypeName _objectTypeName;

            public DescriptionMetadataStorage(GetConnectionDelegate getConnectionDelegate, ObjectTypeName objectTypeName)
                : base(getConnectionDelegate, MetadataType.DataObjectDescription, (string) objectTypeName)
            {
                _objectTypeName = objectTypeName;
            }

            public override async Task<DataObjectDescription> LoadAsync()
            {
                DataObjectDescription description = await base.LoadAsync();
                // Overwrites whatever ObjectTypeName came out of the stored JSON with the name
                // this storage was created for.
                description.ObjectTypeName = _objectTypeName;
                return description;
            }
        }

        public IMetadataStorage<ObjectTypeMetadataCollection> GetObjectTypeMetadata(
                        IEnumerable<ObjectTypeName> objectTypeNames)
        {
            return new ObjectTypeMetadataCollectionMetadataStorage(GetConnectionAsync, objectTypeNames);
        }

        /// <summary>
        /// Treats several object types as one unit: each type has a Schema row and a
        /// DataObjectDescription row keyed by its name, and this class loads, stores or removes
        /// both rows for every requested type.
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

            public async Task<string> LoadEtagAsync()
            {
                // With no object types requested there is nothing to look up, so null is returned
                // instead of throwing.
                if (!_objectTypeNames.Any())
                    return null;

                IDatabaseConnection connection = await _getConnectionDelegate();

                // Returns the first non-empty ETag found, checking the schema row and then the
                // description row of each type in order; missing rows are skipped, and if nothing
                // is found for any type a MetadataNotStoredException is thrown.
                foreach (ObjectTypeName objectTypeName in _objectTypeNames)
                {
                    try
                    {
                        string schemaEtag = await LoadMetadataEtagAsync(connection, MetadataType.Schema, (string) objectTypeName);
                        if (!string.IsNullOrEmpty(schemaEtag))
                            return schemaEtag;
                    }
                    catch (MetadataNotStoredException)
                    {
                    }

                    try
                    {
                        string descriptionEtag = await LoadMetadataEtagAsync(
                                        connection, MetadataType.DataObjectDescription, (string) objectTypeName);
                        if (!string.IsNullOrEmpty(descriptionEtag))
                            return descriptionEtag;
                    }
                    catch (MetadataNotStoredException)
                    {
                    }
                }

                throw new MetadataNotStoredException();
            }

            public async Task<ObjectTypeMetadataCollection> LoadAsync()
            {
                // An empty request yields an empty collection without touching the database.
                if (!_objectTypeNames.Any())
                    return new ObjectTypeMetadataCollection();

                var objectTypeMetadataCollection = new ObjectTypeMetadataCollection();

                IDatabaseConnection connection = await _getConnectionDelegate();

                foreach (ObjectTypeName objectTypeName in _objectTypeNames)
                {
                    try
                    {
                        // A missing schema or description throws MetadataNotStoredException, which
                        // is caught below so the remaining types are still loaded.
                        Schema schema =
                            await LoadMetadataAsync<Schema>(connection, MetadataType.Schema, (string) objectTypeName);

                        // Schemas with an empty object type name, such as the placeholders
                        // StoreAsync writes with a null type name for types absent from a
                        // collection, are skipped, so that type is left out of the result.
                        if (string.IsNullOrEmpty((string) schema.ObjectTypeName))
                            continue;

                        DataObjectDescription description = await
                            LoadMetadataAsync<DataObjectDescription>(connection,
                                MetadataType.DataObjectDescription, (string) objectTypeName);
                        // The description is stamped with the requested name, as
                        // DescriptionMetadataStorage does, so it matches its dictionary key.
                        description.ObjectTypeName = objectTypeName;

                        var objectTypeMetadata = new ObjectTypeMetadata(schema, description);

                        // Added only after both rows have loaded; a type whose schema exists but
                        // whose description is missing is skipped.
                        objectTypeMetadataCollection[objectTypeName] = objectTypeMetadata;

                        // The collection takes the ETag of the first schema that loads
                        // successfully; later schemas do not replace it.
                        if (string.IsNullOrWhiteSpace(objectTypeMetadataCollection.ETag))
                            objectTypeMetadataCollection.ETag = schema.ETag;
                    }
                    catch (MetadataNotStoredException)
                    {
                        // Any missing row marks the whole collection with this value and, being
                        // non-blank, it is never replaced by a later schema ETag. For types A
                        // (stored) then B (missing) the ETag goes from A's schema ETag to this
                        // value; for B then A it is set at B and A leaves it unchanged.
                        objectTypeMetadataCollection.ETag = "to_be_refreshed";
                    }
                }

                // If every requested type was missing or skipped, the collection counts as not
                // stored even though no single load failed outright.
                if (!objectTypeMetadataCollection.ObjectTypeNames.Any())
                    throw new MetadataNotStoredException();

                return objectTypeMetadataCollection;
            }

            /// <summary>
            /// Writes a description row and a schema row for every requested type, both carrying
            /// the collection's ETag; types missing from the collection get an empty description
            /// and a schema with a null type name.
            /// </summary>
            public async Task StoreAsync(ObjectTypeMetadataCollection metadata)
            {
                // With no object types requested nothing is written.
                if (!_objectTypeNames.Any())
                    return;

                IDatabaseConnection databaseConnection = await _getConnectionDelegate();

                foreach (ObjectTypeName objectTypeName in _objectTypeNames)
                {
                    DataObjectDescription dataObjectDescription;
                    Schema schema;
                    ObjectTypeMetadata objectTypeMetadata;

                    if (metadata.TryGetObjectTypeMetadata(objectTypeName, out objectTypeMetadata))
                    {
                        dataObjectDescription = objectTypeMetadata.Description;
                        schema = objectTypeMetadata.Schema;
                    }
                    else
                    {
                        dataObjectDescription = new DataObjectDescription();
                        schema = new Schema((ObjectTypeName) null, Enumerable.Empty<FieldDescription>());
                    }

                    // The collection's ETag is set on each object before storing; the etag
                    // argument of StoreMetadataAsync is left at its default here.
                    dataObjectDescription.ETag = metadata.ETag;
                    await StoreMetadataAsync(databaseConnection,
                                    dataObjectDescription, MetadataType.DataObjectDescription, (string) objectTypeName);

                    schema.ETag = metadata.ETag;
                    await StoreMetadataAsync(databaseConnection,
                                    schema, MetadataType.Schema, (string) objectTypeName);
                }
            }

            public async Task RemoveAsync()
            {
                IDatabaseConnection databaseConnection = await _getConnectionDelegate();

                // Deletes both the schema and the description row of each requested type; with no
                // types requested nothing is deleted.
                foreach (ObjectTypeName objectTypeName in _objectTypeNames)
                {
                    await RemoveMetadataAsync(databaseConnection, MetadataType.Schema, (string) objectTypeName);
                    await RemoveMetadataAsync(databaseConnection, MetadataType.DataObjectDescription, (string) objectTypeName);
                }
            }
        }

        public IMetadataStorage<AddressFieldRelationList> GetAddressFieldRelations()
        {
            return new GenericMetadataStorage<AddressFieldRelationList>(GetConnectionAsync,
                            MetadataType.AddressFieldRelation);
        }

        public IMetadataStorage<SyncInfo> GetSyncInfo(ObjectTypeName objectTypeName)
        {
            return new GenericMetadataStorage<SyncInfo>(GetConnectionAsync, MetadataType.SyncInfo,
                            (string) objectTypeName);
        }

        public IMetadataStorage<UserTagList> GetUserTags()
        {
            return new GenericMetadataStorage<UserTagList>(GetConnectionAsync, MetadataType.Tags);
        }

        public IMetadataStorage<ServerVersionInformation> GetServerVersion()
        {
            return new GenericMetadataStorage<ServerVersionInformation>(GetConnectionAsync,
                            MetadataType.ServerVersion);
        }

        public IMetadataStorage<ServerSupportedLanguageList> GetServerLanguages()
        {
            return new GenericMetadataStorage<ServerSupportedLanguageList>(GetConnectionAsync,
                            MetadataType.ServerSupportedLanguages);
        }

        public IMetadataStorage<GeneralSettingsObject> GetGeneralSettings()
        {
            // Every settings object shares MetadataType.Settings and is told apart only by this
            // fixed subtype, so each subtype string must stay unique and unchanged for stored rows
            // to be found again.
            return new GenericMetadataStorage<GeneralSettingsObject>(GetConnectionAsync,
                            MetadataType.Settings, "GeneralSettings");
        }

        public IMetadataStorage<DossierSettingsObject> GetDossierSettings()
        {
            return new GenericMetadataStorage<DossierSettingsObject>(GetConnectionAsync,
                            MetadataType.Settings, "DossierSettings");
        }

        public IMetadataStorage<SmartSearchSettingsObject> GetSmartSearchSettings()
        {
            return new GenericMetadataStorage<SmartSearchSettingsObject>(GetConnectionAsync,
                            MetadataType.Settings, "SmartSearchSettings");
        }

        public IMetadataStorage<CurrencySettingsObject> GetCurrencySettings()
        {
            return new GenericMetadataStorage<CurrencySettingsObject>(GetConnectionAsync,
                            MetadataType.Settings, "CurrencySettings");
        }

        public IMetadataStorage<CountrySettingsObject> GetCountrySettings()
        {
            return new GenericMetadataStorage<CountrySettingsObject>(GetConnectionAsync,
                            MetadataType.Settings, "CountrySettings");
        }

        public IMetadataStorage<ServerProperties> GetServerProperties(IEnumerable<string> propertyGroups)
        {
            return new ServerPropertiesMetadataStorage(GetConnectionAsync, propertyGroups);
        }

        public IMetadataStorage<PublicHolidayCollection> GetPublicHolidays()
        {
            return new GenericMetadataStorage<PublicHolidayCollection>(GetConnectionAsync, MetadataType.PublicHolidays);
        }

        public IMetadataStorage<CraftyAppsJson> GetCraftyApps()
        {
            return new GenericMetadataStorage<CraftyAppsJson>(GetConnectionAsync, MetadataType.CraftyApps);
        }

        public IMetadataStorage<CraftyAppsVersion> GetCraftyAppsVersion()
        {
            return new GenericMetadataStorage<CraftyAppsVersion>(GetConnectionAsync, MetadataType.CraftyAppsVersion);
        }

        public IMetadataStorage<CraftyScriptBundle> GetCraftyScriptBundle(string scriptBundleRef)
        {
            // The bundle reference is used directly as the subtype, giving one row per bundle.
            return new GenericMetadataStorage<CraftyScriptBundle>(GetConnectionAsync, MetadataType.CraftyScriptBundle,
                            scriptBundleRef);
        }

        public IMetadataStorage<CraftyAppSettingSchemas> GetCraftyAppSettingSchemas()
        {
            return new GenericMetadataStorage<CraftyAppSettingSchemas>(GetConnectionAsync, MetadataType.CraftyAppSettingSchemas);
        }

        public IMetadataStorage<CraftyAppSettingValues> GetEffectiveCraftyAppSettings(string appId)
        {
            // The app id is the subtype, so effective settings are stored per app.
            return new GenericMetadataStorage<CraftyAppSettingValues>(GetConnectionAsync, MetadataType.EffectiveCraftyAppSettings, appId);
        }

        /// <summary>
        /// Default storage that maps one metadata object to exactly one row identified by the type
        /// and subtype given at construction, delegating every operation to the static helpers.
        /// </summary>
        private class GenericMetadataStorage<TMetadata> : IMetadataStorage<TMetadata> where
                        TMetadata : class, IETagObject
        {
            private readonly GetConnectionDelegate _getConnectionDelegate;
            private readonly MetadataType _type;
            private readonly string _subType;

            public GenericMetadataStorage(GetConnectionDelegate getConnectionDelegate,
                            MetadataType metadataType, string subType = "")
            {
                _getConnectionDelegate = getConnectionDelegate;
                _type = metadataType;
                _subType = subType;
            }

            public async Task<string> LoadEtagAsync()
            {
                IDatabaseConnection databaseConnection = await _getConnectionDelegate();
                return await LoadMetadataEtagAsync(databaseConnection, _type, _subType);
            }

            /// <summary>
            /// Virtual so DescriptionMetadataStorage can adjust the loaded object after the base
            /// load.
            /// </summary>
            public virtual async Task<TMetadata> LoadAsync()
            {
                IDatabaseConnection databaseConnection = await _getConnectionDelegate();
                return await LoadMetadataAsync<TMetadata>(databaseConnection, _type, _subType);
            }

            public async Task StoreAsync(TMetadata metadata)
            {
                IDatabaseConnection databaseConnection = await _getConnectionDelegate();
                await StoreMetadataAsync(databaseConnection, metadata, _type, _subType);
            }

            public async Task RemoveAsync()
            {
                IDatabaseConnection databaseConnection = await _getConnectionDelegate();
                await RemoveMetadataAsync(databaseConnection, _type, _subType);
            }
        }

        /// <summary>
        /// Stores server properties as one row per lowercased property group, with the group name
        /// as the subtype and the row holding that group's property list.
        /// </summary>
        private class ServerPropertiesMetadataStorage : IMetadataStorage<ServerProperties>
        {
            /// <summary>
            /// Declared as a Func rather than GetConnectionDelegate; GetConnectionAsync converts to
            /// either, so the behaviour is the same.
            /// </summary>
            private readonly Func<Task<IDatabaseConnection>> _getConnectionDelegate;
            private readonly IReadOnlyCollection<string> _propertyGroups;

            public ServerPropertiesMetadataStorage(
                            Func<Task<IDatabaseConnection>> getConnectionDelegate, IEnumerable<string> propertyGroups)
            {
                _getConnectionDelegate = getConnectionDelegate;
                _propertyGroups = propertyGroups.ToReadOnlyCollectionOrSelf();
            }

            public async Task<string> LoadEtagAsync()
            {
                IDatabaseConnection databaseConnection = await _getConnectionDelegate();

                // Takes the ETag of whichever ServerProperty row the query returns first, whatever
                // its group, and throws when no ServerProperty row exists at all.
                MetadataInformation metadataInformation =
                                await databaseConnection.QueryFirstOrDefaultAsync<MetadataInformation>(
                                                metadata => metadata.Type == MetadataType.ServerProperty);

                if (metadataInformation == null)
                    throw new MetadataNotStoredException();

                return metadataInformation.ETag;
            }

            public async Task<ServerProperties> LoadAsync()
            {
                IDatabaseConnection databaseConnection = await _getConnectionDelegate();

                var serverProperties = new List<ServerProperty>();

                foreach (string propertyGroup in _propertyGroups)
                {
                    // A group containing '%' is loaded through LoadAllMetadataAsync, whose filter
                    // uses Like; Like compares whole strings ignoring case and does no pattern
                    // matching, so only a row whose subtype equals the text exactly (in any case)
                    // is returned.
                    if (propertyGroup.Contains('%'))
                    {
                        // Each matching row deserializes to a list of properties, which are
                        // flattened into one list below; no match adds nothing and does not throw.
                        IEnumerable<IEnumerable<ServerProperty>> listlistProperty =
                                        await LoadAllMetadataAsync<IEnumerable<ServerProperty>>
                                                        (databaseConnection, MetadataType.ServerProperty,
                                                        propertyGroup.ToLowerInvariant());

                        serverProperties.AddRange(listlistProperty.SelectMany(properties => properties));
                        continue;
                    }

                    // A plain group name loads its single row; if that row is missing,
                    // MetadataNotStoredException propagates and the whole load fails.
                    IEnumerable<ServerProperty> serverPropertyCollectionOptional = await
                                    LoadMetadataAsync<IEnumerable<ServerProperty>>(databaseConnection,
                                                    MetadataType.ServerProperty, propertyGroup.ToLowerInvariant());

                    // Group names are lowercased in both places, matching the lowercased subtypes
                    // that StoreAsync writes.
                    serverProperties.AddRange(serverPropertyCollectionOptional);
                }

                string etag = null;

                if (serverProperties.Any())
                {
                    // The ETag comes from the row of the first property's group only; with no
                    // properties at all the result has a null ETag.
                    string group = serverProperties[0].Group.ToLowerInvariant();

                    MetadataInformation metadataInformation = await
                                    databaseConnection.QueryFirstOrDefaultAsync<MetadataInformation>(metadata =>
                                                    metadata.Type == MetadataType.ServerProperty &&
                                                    Like(metadata.SubType, group));

                    etag = metadataInformation?.ETag;
                }

                return new ServerProperties {Properties = serverProperties.ToArray(), ETag = etag};
            }

            public async Task StoreAsync(ServerProperties metadata)
            {
                IDatabaseConnection databaseConnection = await _getConnectionDelegate();

                // Grouping by the lowercased group name gives unique keys, so ToDictionary cannot
                // meet a duplicate key.
                var grouppedServerProperties =
                                metadata.Properties.GroupBy(property => property.Group.ToLowerInvariant())
                                                .ToDictionary(grouping => grouping.Key, grouping => grouping);

                // One row per group present in the properties plus an empty-list row for each
                // requested group with no properties, so a later LoadAsync of that group finds a
                // row instead of throwing. Example: requested "A" and "b", properties in groups
                // "a" and "c" give rows a and c with their properties and b empty.
                IEnumerable<MetadataInformation> groupsToStore = grouppedServerProperties
                                .Select(group => new MetadataInformation(MetadataType.ServerProperty,
                                        group.Value, group.Key, metadata.ETag))
                                .Concat(_propertyGroups.Select( group => group.ToLowerInvariant())
                                        .Except(grouppedServerProperties.Keys).Select(group =>
                                        new MetadataInformation(MetadataType.ServerProperty,
                                                        Enumerable.Empty<ServerProperty>(), group, metadata.ETag)));

                await databaseConnection.InsertOrReplaceAllAsync(groupsToStore);

                // Lists the subtypes of all ServerProperty rows now stored, including rows from
                // earlier stores.
                IEnumerable<string> metaDataOfStoredGroups = (await databaseConnection.QueryAsync<MetadataInformation>
                                (query => query.Where(info => info.Type == MetadataType.ServerProperty)))
                                .Select(meta => meta.SubType);

                // Rows whose subtype is neither requested nor present in the properties are
                // deleted. Continuing the example, if rows a, b and d existed before, only d is
                // removed. The comparison is case-sensitive, and requested and grouped names are
                // lowercased.
                var keysToRemove = metaDataOfStoredGroups.Except(_propertyGroups.Select(
                                group => group.ToLowerInvariant())
                                .Union(grouppedServerProperties.Keys)).ToList();

                await databaseConnection.DeleteAsync<MetadataInformation>(metadataRow => metadataRow.Type ==
                                MetadataType.ServerProperty && keysToRemove.Contains(metadataRow.SubType));
            }

            public async Task RemoveAsync()
            {
                IDatabaseConnection databaseConnection = await _getConnectionDelegate();
                // Deletes every ServerProperty row regardless of group, not just the requested
                // groups.
                await databaseConnection.DeleteAsync<MetadataInformation>(
                                info => info.Type == MetadataType.ServerProperty);
            }
        }

        /// <summary>
        /// Reads only the ETag column of the row matching type and subtype exactly, throwing
        /// MetadataNotStoredException when there is no such row.
        /// </summary>
        private static async Task<string> LoadMetadataEtagAsync(IDatabaseConnection connection,
                        MetadataType type, string subtype)
        {
            MetadataInformation metadataInformation = await connection.QueryFirstOrDefaultAsync<MetadataInformation>(
                            metadata => metadata.Type == type && metadata.SubType == subtype);

            if (metadataInformation == null)
                throw new MetadataNotStoredException();

            return metadataInformation.ETag;
        }

        /// <summary>
        /// Finds the row with exactly this type and subtype, throws MetadataNotStoredException if
        /// there is none, and deserializes its Content with EntityJsonConverter.
        /// </summary>
        private static async Task<TMetadata> LoadMetadataAsync<TMetadata>(IDatabaseConnection connection,
                        MetadataType type, string subtype)
        {
            MetadataInformation metadataInformation = await connection.QueryFirstOrDefaultAsync<MetadataInformation>(
                            metadata => metadata.Type == type && metadata.SubType == subtype);

            if (metadataInformation == null)
                throw new MetadataNotStoredException();

            TMetadata deserialized = EntityJsonConverter.Deserialize<TMetadata>(metadataInformation.Content);
            
            // For objects that carry an ETag, the row's ETag column replaces any value from the
            // JSON, so callers always see the ETag the row was stored with.
            var etaggedObject = deserialized as IETagObject;
            if (etaggedObject != null)
            etaggedObject.ETag = metadataInformation.ETag;
            return deserialized;
        }

        /// <summary>
        /// Returns every row of the type whose subtype matches through Like; the result is a
        /// deferred Select, so deserialization runs when the caller enumerates it.
        /// </summary>
        private static async Task<IEnumerable<T>> LoadAllMetadataAsync<T>(IDatabaseConnection connection, MetadataType type, string subType = "")
        {
            IReadOnlyList<MetadataInformation> metadataInformation =
                            await connection.QueryAsync<MetadataInformation>(metadata =>
                                            metadata.Type == type && Like(metadata.SubType, subType));

            return metadataInformation.Select(DeserializeMetadata<T>);
        }

        /// <summary>
        /// Same deserialize-and-apply-ETag steps as LoadMetadataAsync, for one row already fetched.
        /// </summary>
        private static TMetadata DeserializeMetadata<TMetadata>(MetadataInformation metadataInformation)
        {
            TMetadata deserialized =  EntityJsonConverter.Deserialize<TMetadata>(metadataInformation.Content);

            var eTaggedObject = deserialized as IETagObject;
            if (eTaggedObject != null)          eTaggedObject.ETag = metadataInformation.ETag;

            return deserialized;
        }

        /// <summary>
        /// Builds a MetadataInformation from the object, type, subtype and etag, then inserts or
        /// replaces it, so storing the same type and subtype again replaces the earlier row.
        /// </summary>
        private static async Task StoreMetadataAsync<TMetadata>(IDatabaseConnection connection,
                        TMetadata metadata, MetadataType type, string subtype, string etag = null)
        {
            var metadataInformation = new MetadataInformation(type, metadata, subtype, etag);
            await connection.InsertOrReplaceAsync(metadataInformation);
        }

        private static async Task RemoveMetadataAsync(IDatabaseConnection connection, MetadataType type, string subtype)
        {
            // Deletes rows whose type and subtype match exactly.
            await connection.DeleteAsync<MetadataInformation>(
                            metaData => metaData.Type == type && metaData.SubType == subtype);
        }

        /// <summary>
        /// Case-insensitive whole-string equality with ordinal comparison; used in the server
        /// property queries.
        /// </summary>
        private static bool Like(string argument1, string argument2)
        {
            return string.Equals(argument1, argument2, StringComparison.OrdinalIgnoreCase);
        }
    }
}
