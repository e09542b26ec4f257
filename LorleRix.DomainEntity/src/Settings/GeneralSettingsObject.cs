/*
 * General application settings, read from JSON by Newtonsoft through the property names given in
 * the JsonProperty attributes. Property initializers supply the defaults that remain when the JSON
 * leaves a property out: the permission list, EUR as currency, priority "B", an empty alarm map
 * and empty OnlyOffice settings. Properties without an initializer, such as Address and
 * DefaultAddressCountryCode, stay null when absent. The nested classes below hold the currency,
 * address, salutation, privatisation, alarm and OnlyOffice sub-settings.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace LorleRix.DomainEntity.Settings
{
    public class GeneralSettingsObject : IETagObject
    {
        public const string MetaDataType = "GeneralSettings";

        public string ETag { get; set; }

        /// <summary>
        /// Replace makes a list read from JSON take the place of the five default entries, instead
        /// of being added to the existing list.
        /// </summary>
        [JsonProperty(PropertyName = "availablePermissions",
            ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public List<string> AvailablePermissions { get; set; } =
            new List<string> { "PRIVATE", "CONFIDENTIAL", "READ", "EDIT", "FULL" };

        /// <summary>
        /// If "currency" is absent, the default CurrencySetting supplies "EUR".
        /// </summary>
        [JsonProperty(PropertyName = "currency")]
        public CurrencySetting CurrencySetting { get; set; } = new CurrencySetting();

        /// <summary>
        /// Unlike its neighbours, this JSON name is all upper case.
        /// </summary>
        [JsonProperty(PropertyName = "PREFIXUSERSELECTIONWITHDOMAIN")]
        public bool PrefixUserSelectionWithDomain { get; set; }

        /// <summary>
        /// The JSON name ends in "IsoCode" while the property ends in "Code"; with no default, the
        /// value is null when the JSON leaves it out.
        /// </summary>
        [JsonProperty(PropertyName = "defaultAddressCountryIsoCode")]
        public string DefaultAddressCountryCode { get; set; }

        /// <summary>
        /// "B" is the priority used when the JSON leaves it out.
        /// </summary>
        [JsonProperty(PropertyName = "defaultTodoPriority")]
        public string DefaultTodoPriority { get; set; } = "B";

        [JsonProperty(PropertyName = "namePrefixesEnabled")]
        public bool NamePrefixesEnabled { get; set; }

        [JsonProperty(PropertyName = "showHolidayStatus")]
        public bool ShowHolidayStatus { get; set; }

        [JsonProperty(PropertyName = "offlineSyncEnabled")]
        public bool OfflineSyncEnabled { get; set; }

        /// <summary>
        /// Indicates whether optional positions are used in the application.
        /// </summary>
        [JsonProperty("useOptionalPositions")]
        public bool UseOptionalPositions { get; set; }

        /// <summary>
        /// Indicates the activation of the invitation management functionality in the application.
        /// </summary>
        [JsonProperty("invitationManagementActivated")]
        public bool InvitationManagementActivated { get; set; }

        [JsonProperty(PropertyName = "uvzEnabled")]
        public bool UvzEnabled { get; set; }

        [JsonProperty("microsoftTeamsEnabled")]
        public bool MicrosoftTeamsEnabled { get; set; }

        /// <summary>
        /// It has no initializer, so Address is null when absent and readers must check for null
        /// before using it.
        /// </summary>
        [JsonProperty("address")]
        public AddressSettings Address { get; set; }

        [JsonProperty("pushToPublicCloudEnabled")]
        public bool PushToPublicCloudEnabled { get; set; }

        [JsonProperty("defaultDistributionListType")]
        public string DefaultDistributionListType { set; get; }

        /// <summary>
        /// Stores the alarm settings per object type.
        /// </summary>
        [JsonProperty("alarmSettings")]
        [NotNull]
        public IDictionary<ObjectTypeName, AlarmSetting> AlarmSettings { get; set; } =
            new Dictionary<ObjectTypeName, AlarmSetting>();

        #region OnlyOfficeSettings

        /// <summary>
        /// It is created empty so readers can reach its members even when the JSON has no such
        /// section; the members themselves may still be null.
        /// </summary>
        [JsonProperty("onlyOfficeSettings")]
        public OnlyOfficeSettings OnlyOfficeSettings { get; set; } = new OnlyOfficeSettings();

        #endregion
    }

    /// <summary>
    /// The JSON name here is capitalised, unlike the lower-case "currency" used for the containing
    /// property.
    /// </summary>
    public class CurrencySetting
    {
        [JsonProperty(PropertyName = "CurrencyCode")]
        public string CurrencyCode { get; set; } = "EUR";
    }

    /// <summary>
    /// The two properties without JsonProperty attributes are matched by Newtonsoft's default name
    /// mapping.
    /// </summary>
    public class AddressSettings
    {
        public PrivatisationEnabled PrivatisationEnabled { get; set; }

        public GuessSalutation GuessSalutation { get; set; }

        [JsonProperty("useGenderDiverse")]
        public bool UseGenderDiverse { get; set; }
    }

    public class GuessSalutation
    {
        public FieldName PreferredValueFieldName { get; set; }

        /// <summary>
        /// Both arrays start empty, so an absent list gives zero fields and never null unless JSON
        /// sets it to null.
        /// </summary>
        public FieldName[] MandatoryFields { get; set; } = Array.Empty<FieldName>();

        public FieldName[] OptionalFields { get; set; } = Array.Empty<FieldName>();
    }

    public class PrivatisationEnabled
    {
        public bool Company { get; set; }

        public bool Contact { get; set; }

        public bool SingleContact { get; set; }
    }

    public class AlarmSetting
    {
        /// <summary>
        /// Null means no default relative alarm is configured.
        /// </summary>
        [JsonProperty("defaultRelativeAlarmInMinutes")]
        [CanBeNull]
        public int? DefaultRelativeAlarmInMinutes { get; set; }

        [JsonProperty("fieldNameAbsoluteAlarm")]
        public FieldName FieldNameAbsoluteAlarm { get; set; }

        [JsonProperty("fieldNameReferenceDateForRelativeAlarms")]
        public FieldName FieldNameReferenceDateForRelativeAlarms { get; set; }

        [JsonProperty("fieldNameRelativeAlarm")]
        public FieldName FieldNameRelativeAlarm { get; set; }

        [JsonProperty("rolesForPersonalAlarms")]
        [CanBeNull]
        public string[] RolesForPersonalAlarms { get; set; }

        /// <summary>
        /// Null means no offset is configured for date-only relative alarms.
        /// </summary>
        [JsonProperty("dateOnlyRelativeAlarmOffsetInMinutes")]
        [CanBeNull]
        public int? DateOnlyRelativeAlarmOffsetInMinutes { get; set; }
    }

    public class OnlyOfficeSettings
    {
        [JsonProperty("checkoutMarker")]
        public string CheckoutMarker { get; set; }

        [JsonProperty("commandService")]
        public string CommandService { get; set; }

        /// <summary>
        /// It has no initializer, so the list is null when the JSON omits it.
        /// </summary>
        [JsonProperty("onlyOfficeFileTypeWhitelist")]
        public List<string> OnlyOfficeFileTypeWhitelist { get; set; }
    }
}
