/*
 * Merges four old per-kind tables into the single MetadataInformation table. Each row gets a
 * MetadataType and a SubType. Schema, description and sync-info rows keep their old key as the
 * SubType. Rows from the old metadata table are looked up in two dictionaries keyed by
 * MetaDataType, and keys missing from either dictionary are logged and skipped. Each step first
 * checks that its source table exists, then copies all of its rows and finally drops that table,
 * so a table that is already gone is simply skipped. The migration declares To as 11 and leaves
 * From at its default of 0.
 */
using System.Collections.Generic;
using System.Linq;
using VelreRa.Extensions;
using VelreRa.Logging;
using SQLite;
using LorleRix.DomainEntity;
using PrimaryType = DorvaLin.Core.Storage.Metadata.Models.MetadataType;
using ObsoleteModels = DorvaLin.Core.Storage.Metadata.Migration.ObsoleteModels;

namespace DorvaLin.Core.Storage.Metadata.Migration
{
    using Metadata = DorvaLin.Core.Storage.Metadata.Models;

    public class ToSingleMetainformationTableMigration : MetadataDatabaseMigration
    {
        /// <summary>
        /// This suffix is added to a user-type name to build a lookup key, and it is also stored on
        /// its own as the SubType.
        /// </summary>
        private const string WITH_OBJECT_TYPES_POSTFIX = "_With_Object_Types";

        /// <summary>
        /// Several keys share one primary type. For example, "GeneralSettings", "DossierSettings"
        /// and "SmartSearchSettings" all map to Settings and are told apart only by their SubType.
        /// Lookups use the default comparer and are case-sensitive, so "apps" matches but "Apps"
        /// would not.
        /// </summary>
        private readonly IDictionary<string, PrimaryType> _keyToPrimaryTypeMapping;
        private readonly IDictionary<string, string> _keyToSubTypeMapping;

        public override int To { get; } = 11;

        public ToSingleMetainformationTableMigration()
        {
            // Worked example: the key Group + "_With_Object_Types" gives type Groups with SubType
            // "_With_Object_Types", while plain Group gives Groups with an empty SubType.
            _keyToPrimaryTypeMapping = new Dictionary<string, PrimaryType>
            {
                { "AddressFieldRelations", PrimaryType.AddressFieldRelation },
                { "apps", PrimaryType.Apps },
                { UserType.Group.ToString(), PrimaryType.Groups },
                { UserType.Group.ToString() + WITH_OBJECT_TYPES_POSTFIX, PrimaryType.Groups },
                { UserType.User.ToString(), PrimaryType.Users },
                { UserType.User.ToString() + WITH_OBJECT_TYPES_POSTFIX, PrimaryType.Users },
                { UserType.Resource.ToString(), PrimaryType.Resources },
                { UserType.Resource.ToString() + WITH_OBJECT_TYPES_POSTFIX, PrimaryType.Resources },
                { "UserSelf", PrimaryType.UserSelf },
                { "ServerVersionInformation", PrimaryType.ServerVersion },
                { "GeneralSettings", PrimaryType.Settings },
                { "DossierSettings", PrimaryType.Settings },
                { "SmartSearchSettings", PrimaryType.Settings },
                { "EchobotGwLicense", PrimaryType.Subscription },
                { "EchobotUvzLicense", PrimaryType.Subscription },
                { "TagList", PrimaryType.Tags }
            };
            // This dictionary must hold the same 16 keys as the primary-type mapping. A key
            // missing from either one makes CreateMetadataInformation skip that row.
            _keyToSubTypeMapping = new Dictionary<string, string>
            {
                { "AddressFieldRelations", string.Empty },
                { "apps", string.Empty },
                { UserType.Group.ToString(), string.Empty },
                { UserType.Group.ToString() + WITH_OBJECT_TYPES_POSTFIX, WITH_OBJECT_TYPES_POSTFIX },
                { UserType.User.ToString(), string.Empty },
                { UserType.User.ToString() + WITH_OBJECT_TYPES_POSTFIX, WITH_OBJECT_TYPES_POSTFIX },
                { UserType.Resource.ToString(), string.Empty },
                { UserType.Resource.ToString() + WITH_OBJECT_TYPES_POSTFIX, WITH_OBJECT_TYPES_POSTFIX },
                { "UserSelf", string.Empty },
                { "ServerVersionInformation", string.Empty },
                { "GeneralSettings", "GeneralSettings" },
                { "DossierSettings", "DossierSettings" },
                { "SmartSearchSettings", "SmartSearchSettings" },
                { "EchobotGwLicense", SubscriptionType.GwACD.ToStringValue() },
                { "EchobotUvzLicense", SubscriptionType.UVZ.ToStringValue() },
                { "TagList", string.Empty }
            };
        }

        /// <summary>
        /// There is no initializer, so From returns 0.
        /// </summary>
        public override int From { get; }

        protected override void Migration(SQLiteConnection connection)
        {
            MigrateSchemas(connection);
            MigrateDescriptions(connection);
            MigrateSyncInfo(connection);
            MigrateMeta(connection);
        }

        private void MigrateDescriptions(SQLiteConnection connection)
        {
            // A database created after this layout has none of the old tables, so each step here
            // finds nothing and does nothing.
            if (TableExists<ObsoleteModels.SerializedDataObjectDescription>(connection) == false)
            {
                return;
            }

            // ToList reads every old row before the rows are projected. The projection itself is
            // lazy and runs while InsertAll walks through it, which happens before the old table
            // is dropped.
            var descriptions = connection.Table<ObsoleteModels.SerializedDataObjectDescription>()
                .ToList().Select(description => new Metadata.MetadataInformation
                {
                    Type = Metadata.MetadataType.DataObjectDescription,
                    SubType = description.ObjectType,
                    Content = description.Content
                });

            // The rows are copied first and the source table is dropped afterwards, so the data is
            // already in its new table before the old one disappears.
            connection.InsertAll(descriptions);

            // Drop obsolete table
            connection.DropTable<ObsoleteModels.SerializedDataObjectDescription>();
        }

        private void MigrateSchemas(SQLiteConnection connection)
        {
            if (TableExists<ObsoleteModels.SerializedSchema>(connection) == false)
            {
                return;
            }

            var schemas = connection.Table<ObsoleteModels.SerializedSchema>()
                .ToList().Select(schema => new Metadata.MetadataInformation
                {
                    Type = Metadata.MetadataType.Schema,
                    SubType = schema.ObjectType,
                    Content = schema.Content
                });

            connection.InsertAll(schemas);

            // Drop obsolete table
            connection.DropTable<ObsoleteModels.SerializedSchema>();
        }

        private void MigrateSyncInfo(SQLiteConnection connection)
        {
            if (TableExists<ObsoleteModels.SerializedSyncInfo>(connection) == false)
            {
                return;
            }

            var syncInfos = connection.Table<ObsoleteModels.SerializedSyncInfo>()
                .ToList().Select(syncInfo => new Metadata.MetadataInformation
                {
                    Type = Metadata.MetadataType.SyncInfo,
                    SubType = syncInfo.ObjectTypeName,
                    Content = syncInfo.Content
                });

            connection.InsertAll(syncInfos);

            // Drop obsolete table
            connection.DropTable<ObsoleteModels.SerializedSyncInfo>();
        }

        private void MigrateMeta(SQLiteConnection connection)
        {
            if (TableExists<ObsoleteModels.SerializedMetaData>(connection) == false)
            {
                return;
            }

            // Keys that could not be mapped come back as null and are filtered out here.
            var meta = connection.Table<ObsoleteModels.SerializedMetaData>()
                .ToList()
                .Select(CreateMetadataInformation)
                .Where(info => info != null);

            connection.InsertAll(meta);

            // Drop obsolete table
            connection.DropTable<ObsoleteModels.SerializedMetaData>();
        }

        private Metadata.MetadataInformation CreateMetadataInformation(ObsoleteModels.SerializedMetaData syncInfo)
        {
            try
            {
                // Both lookups use the indexer, which throws KeyNotFoundException for an unknown
                // key. That exception turns the row into a logged warning and a null result
                // instead of failing the migration.
                return new Metadata.MetadataInformation
                {
                    Type = _keyToPrimaryTypeMapping[syncInfo.MetaDataType],
                    SubType = _keyToSubTypeMapping[syncInfo.MetaDataType],
                    Content = syncInfo.Content
                };
            }
            catch (KeyNotFoundException exception)
            {
                s_Logger.Warn($"Couldn't migrate {syncInfo.MetaDataType}", exception);
                return null;
            }
        }

        private static bool TableExists<T>(SQLiteConnection connection) where T : new()
        {
            // The table name is taken from the class name, for example "SerializedSchema". An
            // empty column list means the table does not exist.
            return connection.GetTableInfo(typeof(T).Name).Any();
        }

        private static readonly ILogger s_Logger = LogManager.Get<ToSingleMetainformationTableMigration>();
    }
}
