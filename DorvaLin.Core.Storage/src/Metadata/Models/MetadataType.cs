/*
 * The kinds of metadata the storage keeps. Each member has an explicit number, so its value does
 * not depend on its position. Subscription is kept at 9 but marked obsolete, which leaves the
 * values from 10 onward unchanged.
 */
using System;

namespace DorvaLin.Core.Storage.Metadata.Models
{
    public enum MetadataType
    {
        DataObjectDescription = 0,
        Schema = 1,
        Metadata = 2,
        Users = 3,
        Groups = 4,
        Resources = 5,
        SyncInfo = 6,
        UserSelf = 7,
        AddressFieldRelation = 8,
        [Obsolete("This type should not longer be stored in the offline database.")]
        Subscription = 9,
        Apps = 10,
        Settings = 11,
        ServerVersion = 12,
        Tags = 13,
        PublicHolidays = 14,
        CacheOwner = 15,
        ServerProperty = 16,
        CraftyScriptBundle = 17,
        ServerSupportedLanguages = 18,
        CraftyAppSettingSchemas = 19,
        EffectiveCraftyAppSettings = 20,
    }
}
