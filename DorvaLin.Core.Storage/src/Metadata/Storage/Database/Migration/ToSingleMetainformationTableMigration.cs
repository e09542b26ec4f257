/*
 * Moves the content of the four older per-kind tables into the single metadata table, then drops
 * each source table. Schemas, descriptions and sync info are copied row by row, with the old key
 * becoming the SubType. Old meta rows are translated through two dictionaries keyed by the old
 * MetaDataType, and keys missing from them are logged and skipped. Each step checks that its
 * source table exists, so a database without those tables passes through unchanged. The migration
 * runs from version 0 to 11.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Storage.Databases;
using DorvaLin.Core.Storage.Metadata.Storage.Database.Models;
using DorvaLin.Core.Storage.Metadata.Storage.Database.Models.Obsolete;
using VelreRa.Extensions;
using VelreRa.Logging;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Metadata.Storage.Database.Migration
{
    public class ToSingleMetainformationTableMigration : MetadataDatabaseMigration
    {
        /// <summary>
        /// Appended to the user type names to form the second key of each pair. The same text is
        /// also stored as the SubType, which keeps the two rows distinct.
        /// </summary>
        private const string WITH_OBJECT_TYPES_POSTFIX = "_With_Object_Types";

        private static readonly ILogger s_Logger = LogManager.Get<ToSingleMetainformationTableMigration>();

        /// <summary>
        /// Both dictionaries must keep the same key set. A key present in only one still throws in
        /// CreateMetadataInformation, and that row is dropped.
        /// </summary>
        private readonly IDictionary<string, MetadataType> _keyToPrimaryTypeMapping;
        private readonly IDictionary<string, string> _keyToSubTypeMapping;

        public ToSingleMetainformationTableMigration()
        {
            // Several keys share one MetadataType, such as Groups or Settings. Concatenating
            // UserType.Group with the postfix calls its ToString, so the key is that text followed
            // by "_With_Object_Types".
            _keyToPrimaryTypeMapping = new Dictionary<string, MetadataType>
            {
                {"AddressFieldRelations", MetadataType.AddressFieldRelation},
                {"apps", MetadataType.CraftyApps},
                {UserType.Group.ToString(), MetadataType.Groups},
                {UserType.Group + WITH_OBJECT_TYPES_POSTFIX, MetadataType.Groups},
                {UserType.User.ToString(), MetadataType.Users},
                {UserType.User + WITH_OBJECT_TYPES_POSTFIX, MetadataType.Users},
                {UserType.Resource.ToString(), MetadataType.Resources},
                {UserType.Resource + WITH_OBJECT_TYPES_POSTFIX, MetadataType.Resources},
                {"UserSelf", MetadataType.UserSelf},
                {"ServerVersionInformation", MetadataType.ServerVersion},
                {"GeneralSettings", MetadataType.Settings},
                {"DossierSettings", MetadataType.Settings},
                {"SmartSearchSettings", MetadataType.Settings},
                {"EchobotGwLicense", MetadataType.Subscription},
                {"EchobotUvzLicense", MetadataType.Subscription},
                {"TagList", MetadataType.Tags}
            };

            // The subtypes separate keys that share a type. For example, "User_With_Object_Types"
            // becomes (Users, "_With_Object_Types") and "DossierSettings" becomes (Settings,
            // "DossierSettings"), so no two mapped keys collide on the unique (type, subtype)
            // index.
            _keyToSubTypeMapping = new Dictionary<string, string>
            {
                {"AddressFieldRelations", ""},
                {"apps", ""},
                {UserType.Group.ToString(), ""},
                {UserType.Group + WITH_OBJECT_TYPES_POSTFIX, WITH_OBJECT_TYPES_POSTFIX},
                {UserType.User.ToString(), ""},
                {UserType.User + WITH_OBJECT_TYPES_POSTFIX, WITH_OBJECT_TYPES_POSTFIX},
                {UserType.Resource.ToString(), ""},
                {UserType.Resource + WITH_OBJECT_TYPES_POSTFIX, WITH_OBJECT_TYPES_POSTFIX},
                {"UserSelf", ""},
                {"ServerVersionInformation", ""},
                {"GeneralSettings", "GeneralSettings"},
                {"DossierSettings", "DossierSettings"},
                {"SmartSearchSettings", "SmartSearchSettings"},
                {"EchobotGwLicense", SubscriptionType.Notification.ToStringValue()},
                {"EchobotUvzLicense", SubscriptionType.Capture.ToStringValue()},
                {"TagList", ""}
            };
        }

        /// <summary>
        /// From is never assigned, so it stays 0. A database whose version reads as 0, including
        /// one with no DatabaseInternal row, matches this migration.
        /// </summary>
        public override int To { get; } = 11;

        public override int From { get; }

        private protected override void Migration(IDatabaseTransaction transaction)
        {
            // Each step reads only its own source table and writes rows with a distinct
            // MetadataType, so the four steps never produce the same (Type, SubType) pair.
            MigrateSchemas(transaction);
            MigrateDescriptions(transaction);
            MigrateSyncInfo(transaction);
            MigrateMeta(transaction);
        }

        private void MigrateDescriptions(IDatabaseTransaction transaction)
        {
            if (!transaction.TableExists<SerializedDataObjectDescription>())
            {
                return;
            }

            // The Select is deferred, so source rows are read when InsertAll enumerates them. That
            // happens before DropTable removes the table they come from.
            var descriptionInformations = transaction.Query<SerializedDataObjectDescription>()
                .Select(description => new MetadataInformation
                {
                    Type = MetadataType.DataObjectDescription,
                    SubType = description.ObjectType,
                    Content = description.Content
                });

            transaction.InsertAll(descriptionInformations);

            transaction.DropTable<SerializedDataObjectDescription>();
        }

        private void MigrateSchemas(IDatabaseTransaction transaction)
        {
            if (!transaction.TableExists<SerializedSchema>())
            {
                return;
            }

            // This follows the same pattern as the descriptions: a deferred projection is consumed
            // by InsertAll before the drop, and the old primary key ObjectType becomes the SubType
            // under Schema.
            var schemaInformations = transaction.Query<SerializedSchema>()
                .Select(schema => new MetadataInformation
                {
                    Type = MetadataType.Schema,
                    SubType = schema.ObjectType,
                    Content = schema.Content
                });

            transaction.InsertAll(schemaInformations);
            transaction.DropTable<SerializedSchema>();
        }

        private void MigrateSyncInfo(IDatabaseTransaction transaction)
        {
            if (!transaction.TableExists<SerializedSyncInfo>())
            {
                return;
            }

            // ObjectTypeName, the old primary key, becomes the SubType under SyncInfo, which keeps
            // each pair unique.
            var syncInformations = transaction.Query<SerializedSyncInfo>()
                .Select(syncInfo => new MetadataInformation
                {
                    Type = MetadataType.SyncInfo,
                    SubType = syncInfo.ObjectTypeName,
                    Content = syncInfo.Content
                });

            transaction.InsertAll(syncInformations);

            transaction.DropTable<SerializedSyncInfo>();
        }

        private void MigrateMeta(IDatabaseTransaction transaction)
        {
            if (!transaction.TableExists<SerializedMetaData>())
            {
                return;
            }

            // CreateMetadataInformation returns null for unknown keys, and the Where filter
            // removes those rows so InsertAll never sees a null. The unmapped rows are lost when
            // the table is dropped below.
            var metaInformations = transaction.Query<SerializedMetaData>()
                .Select(CreateMetadataInformation)
                .Where(info => info != null);

            transaction.InsertAll(metaInformations);

            transaction.DropTable<SerializedMetaData>();
        }

        private MetadataInformation CreateMetadataInformation(SerializedMetaData syncInfo)
        {
            try
            {
                // Both dictionary lookups use the old MetaDataType, and Content is copied
                // unchanged. An unmapped key throws from the first indexer, before any object
                // exists.
                return new MetadataInformation
                {
                    Type = _keyToPrimaryTypeMapping[syncInfo.MetaDataType],
                    SubType = _keyToSubTypeMapping[syncInfo.MetaDataType],
                    Content = syncInfo.Content
                };
            }
            catch (KeyNotFoundException e)
            {
                // Only a missing dictionary key is caught here. The warning names the unmapped
                // key, and the null return tells MigrateMeta to skip the row.
                s_Logger.Warn("Couldn't migrate " + syncInfo.MetaDataType, e);

                return null;
            }
        }
    }
}
