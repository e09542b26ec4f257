using System.Collections.Generic;
using LorleRix.DomainEntity.Property;
using LorleRix.DomainEntity.Settings;

namespace DorvaLin.Core.Base.Setting.Server
{
    /// <summary>
    /// Contains server-defined settings.
    /// </summary>
    public interface IServerSettings
    {
        /// <summary>
        /// Each object holds one group of server settings.
        /// </summary>
        GeneralSettingsObject General { get; }

        DossierSettingsObject Dossier { get; }

        ISmartSearchSettingsObject SmartSearch { get; }

        TimeRecordingSettingsObject TimeRecording { get; }

        ActivitySettingsObject Activities { get; }

        TicketSettingsObject Ticket { get; }

        ReceiptSettingsObject Receipt { get; }

        OfflineSyncSettingsObject OfflineSync { get; }

        ExpensesSettingsObject Expenses { get; }

        OpportunitySettingsObject Opportunity { get; }
        
        MapsSettingsObject Maps { get; }

        AddressSettingsObject Address { get; }

        TextProcessingSettingsObject TextProcessing { get; }

        AppOverridesSettingsObject AppOverrides { get; }

        CurrencySettingsObject Currency { get; }

        CountrySettingsObject Countries { get; }

        AppointmentSettingsObject Appointment { get; }

        DocumentSettingsObject Document { get; }

        /// <summary>
        /// The type is NotificationSettingObject, without an "s", unlike the others.
        /// </summary>
        NotificationSettingObject Notification { get; }

        /// <summary>
        /// Updates this instance with values from the specified server properties.
        /// </summary>
        /// <param name="serverProperties">The server properties.</param>
        internal void Set(IEnumerable<ServerProperty> serverProperties);

        /// <summary>
        /// Tries to get the specified property.
        /// </summary>
        /// <param name="group">The property group.</param>
        /// <param name="key">The property key.</param>
        /// <param name="value">The property value.</param>
        /// <returns>Returns true if a matching property was found, otherwise false.</returns>
        bool TryGet(string group, string key, out string value);
    }
}
