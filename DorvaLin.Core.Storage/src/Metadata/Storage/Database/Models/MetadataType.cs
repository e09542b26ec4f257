/*
 * Names each kind of stored metadata. The members take values counting up from zero in declaration
 * order, so reordering or inserting a member changes the number of every later one.
 */
namespace DorvaLin.Core.Storage.Metadata.Storage.Database.Models
{
    public enum MetadataType
    {
        // Order must be equal to downloader order
        DataObjectDescription,
        Schema,
        Metadata, // e.g. permissions, data object events
        Users,
        Groups,
        Resources,
        SyncInfo,
        UserSelf,
        AddressFieldRelation,
        Subscription,
        CraftyApps,
        Settings,
        ServerVersion,
        Tags,
        PublicHolidays,
        CacheOwner,
        ServerProperty,
        CraftyScriptBundle,
        ServerSupportedLanguages,
        CraftyAppSettingSchemas,
        EffectiveCraftyAppSettings,
        CraftyAppsVersion,
    }
}
