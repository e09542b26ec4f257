/*
 * Merges four older tables (schemas, descriptions, sync info and generic metadata) into the single
 * metadata table and drops each source table once its rows are inserted. Schema, description and
 * sync-info rows go under a fixed metadata type, and their object type becomes the subtype.
 * Generic metadata rows are mapped by their key through two parallel dictionaries. A key missing
 * from either dictionary is logged and the row is left out. Each step returns early when its
 * source table does not exist, so a database that has already lost a table passes that step
 * untouched. The migration targets version 11, and From keeps its default of 0.
 */
using VelreRa.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using VelreRa.Logging;
using DorvaLin.Core.Storage.Common.SQLite;
using DorvaLin.Core.Storage.Database.Migration.ObsoleteModels;
using DorvaLin.Core.Storage.Database.Model;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Database.Migration
{
  public class ToSingleMetainformationTableMigration : MetadataDatabaseMigration
  {
    /// <summary>
    /// Appended to a user type name, this gives the key of the variant with object types, and it is
    /// also used as that row's subtype. For example, key "Group_With_Object_Types" becomes type
    /// Groups with subtype "_With_Object_Types", beside plain "Group" with subtype "".
    /// </summary>
    private const string WITH_OBJECT_TYPES_POSTFIX = "_With_Object_Types";

    public override int To { get; } = 11;

    private static readonly ILogger s_Logger = LogManager.Get<ToSingleMetainformationTableMigration>();

    /// <summary>
    /// Both dictionaries must hold the same keys. If a key is found in one but not the other,
    /// CreateMetadataInformation throws and the row is dropped.
    /// </summary>
    private readonly IDictionary<string, MetadataType> _keyToPrimaryTypeMapping;
    private readonly IDictionary<string, string> _keyToSubTypeMapping;

    public ToSingleMetainformationTableMigration()
    {
      // Several keys share one target type. The three settings keys all map to Settings and the
      // two license keys to Subscription, and only the subtype keeps them apart under the unique
      // type/subtype index.
      _keyToPrimaryTypeMapping = new Dictionary<string, MetadataType>
      {
        ["AddressFieldRelations"] = MetadataType.AddressFieldRelation,
        ["apps"] = MetadataType.Apps,
        [UserType.Group.ToString()] = MetadataType.Groups,
        [UserType.Group + WITH_OBJECT_TYPES_POSTFIX] = MetadataType.Groups,
        [UserType.Person.ToString()] = MetadataType.Users,
        [UserType.Person + WITH_OBJECT_TYPES_POSTFIX] = MetadataType.Users,
        [UserType.Resource.ToString()] = MetadataType.Resources,
        [UserType.Resource + WITH_OBJECT_TYPES_POSTFIX] = MetadataType.Resources,
        ["UserSelf"] = MetadataType.UserSelf,
        ["ServerVersionInformation"] = MetadataType.ServerVersion,
        ["GeneralSettings"] = MetadataType.Settings,
        ["DossierSettings"] = MetadataType.Settings,
        ["SmartSearchSettings"] = MetadataType.Settings,
        ["EchobotGwLicense"] = MetadataType.Subscription,
        ["EchobotUvzLicense"] = MetadataType.Subscription,
        ["TagList"] = MetadataType.Tags,
      };

      // An empty subtype marks a type that holds one row. The settings keys keep their own names
      // as subtype, and the license keys use the string value of their subscription type.
      _keyToSubTypeMapping = new Dictionary<string, string>
      {
        ["AddressFieldRelations"] = "",
        ["apps"] = "",
        [UserType.Group.ToString()] = "",
        [UserType.Group + WITH_OBJECT_TYPES_POSTFIX] = WITH_OBJECT_TYPES_POSTFIX,
        [UserType.Person.ToString()] = "",
        [UserType.Person + WITH_OBJECT_TYPES_POSTFIX] = WITH_OBJECT_TYPES_POSTFIX,
        [UserType.Resource.ToString()] = "",
        [UserType.Resource + WITH_OBJECT_TYPES_POSTFIX] = WITH_OBJECT_TYPES_POSTFIX,
        ["UserSelf"] = "",
        ["ServerVersionInformation"] = "",
        ["GeneralSettings"] = "GeneralSettings",
        ["DossierSettings"] = "DossierSettings",
        ["SmartSearchSettings"] = "SmartSearchSettings",
        ["EchobotGwLicense"] = SubscriptionType.GwGeschaeft.ToStringValue(),
        ["EchobotUvzLicense"] = SubscriptionType.Uvz.ToStringValue(),
        ["TagList"] = "",
      };
    }

    public override int From { get; }

    /// <summary>
    /// Each step reads only its own source table and writes new rows into the metadata table; none
    /// of them uses another step's output.
    /// </summary>
    protected override void Migration( SQLite.SQLiteConnection connection )
    {
      MigrateSchemas( connection );
      MigrateDescriptions( connection );
      MigrateSyncInfo( connection );
      MigrateMeta( connection );
    }    

    private void MigrateDescriptions( SQLite.SQLiteConnection connection )
    {
      // Returns without change when the old table is absent, for example after a previous run has
      // already dropped it.
      if (!TableExists<SerializedDataObjectDescription>( connection ))
        return;

      // ToList reads every row first. The Select is lazy and only builds the new rows while
      // InsertAll enumerates them.
      var informations = connection.Table<SerializedDataObjectDescription>().ToList()
                                   .Select( description => new MetadataInformation()
                                   {
                                     Type = MetadataType.DataObjectDescription,
                                     SubType = description.ObjectType,
                                     Content = description.Content
                                   } );

      // The true argument runs all inserts in one transaction. These are plain inserts, so a row
      // whose type and subtype already exist breaks the unique index and makes the insert throw.
      connection.InsertAll( informations, true );
      // The drop is reached only after InsertAll returns, so a failed insert leaves the source
      // table in place.
      connection.DropTable<SerializedDataObjectDescription>();
    }

    private void MigrateSchemas( SQLite.SQLiteConnection connection )
    {
      if (!TableExists<SerializedSchema>( connection ))
        return;

      var informations = connection.Table<SerializedSchema>().ToList()
                                   .Select( schema => new MetadataInformation()
                                   {
                                     Type = MetadataType.Schema,
                                     SubType = schema.ObjectType,
                                     Content = schema.Content
                                   } );

      connection.InsertAll( informations, true );
      connection.DropTable<SerializedSchema>();
    }

    private void MigrateSyncInfo( SQLite.SQLiteConnection connection )
    {
      if (!TableExists<SerializedSyncInfo>( connection ))
        return;

      var informations = connection.Table<SerializedSyncInfo>().ToList()
                                   .Select( syncInfo => new MetadataInformation()
                                   {
                                     Type = MetadataType.SyncInfo,
                                     SubType = syncInfo.ObjectTypeName,
                                     Content = syncInfo.Content
                                   } );

      connection.InsertAll( informations, true );
      connection.DropTable<SerializedSyncInfo>();
    }

    private void MigrateMeta( SQLite.SQLiteConnection connection )
    {
      if (!TableExists<SerializedMetaData>( connection ))
        return;
      
      // Rows for which CreateMetadataInformation returned null are filtered out here. Their
      // content is not carried over and is lost when the table is dropped below.
      var informations = connection.Table<SerializedMetaData>().ToList()
                                   .Select( CreateMetadataInformation ).Where(info => info != null);
      
      connection.InsertAll( informations, true );
      connection.DropTable<SerializedMetaData>();
    }

    /// <summary>
    /// Worked example: key "GeneralSettings" gives type Settings with subtype "GeneralSettings". An
    /// unlisted key throws KeyNotFoundException on the first lookup, is logged as a warning, and
    /// yields null.
    /// </summary>
    private MetadataInformation CreateMetadataInformation(SerializedMetaData syncInfo)
    {
      try
      {
        return new MetadataInformation
        {
          Type = _keyToPrimaryTypeMapping[syncInfo.MetaDataType],
          SubType = _keyToSubTypeMapping[syncInfo.MetaDataType],
          Content = syncInfo.Content
        };
      }
      catch (KeyNotFoundException e)
      {
        s_Logger.Warn("Couldn't migrate " + syncInfo.MetaDataType, e);
        return null;
      }
    }

    private static bool TableExists<T>( SQLite.SQLiteConnection connection) where T : new()
    {
      // Looks the table up by the class name. That name is the table name for these models because
      // none of them declares a Table attribute. A missing table returns no columns, so Any is
      // false.
      return connection.GetTableInfo( typeof(T).Name).Any();
    }
  }
}
