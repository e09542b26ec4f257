/*
 * Stores a list of server properties handed in through the explicit IServerSettings.Set and
 * answers case-insensitive group/key lookups against it. It also exposes settable references to
 * typed settings objects, which nothing here fills, so they stay null until assigned from outside.
 * General is read from the backend session's metadata on every access.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LorleRix.Backend.Session;
using LorleRix.DomainEntity.Property;
using LorleRix.DomainEntity.Settings;

using DorvaLin.Core.Base.Session;
using System.Collections;

namespace DorvaLin.Core.Base.Setting.Server
{
    using LorleRix.DomainEntity;
    
    public class ServerSettings : IServerSettings
    {
        private readonly IBackendSession _backendSession;

        /// <summary>
        /// This is null until Set runs. TryGet's null-conditional makes lookups report false in the
        /// meantime.
        /// </summary>
        private ServerProperty[] _serverProperties;

        public GeneralSettingsObject General => _backendSession.Metadata.GeneralSettings; // We're not caching this.
        
        public DossierSettingsObject Dossier { get; set; }

        public ISmartSearchSettingsObject SmartSearch { get; set; }

        public TimeRecordingSettingsObject TimeRecording { get; set; }

        public ActivitySettingsObject Activities { get; set; }

        public TicketSettingsObject Ticket { get; set; }

        public ReceiptSettingsObject Receipt { get; set; }

        public OfflineSyncSettingsObject OfflineSync { get; set; }

        public ExpensesSettingsObject Expenses { get; set; }

        public OpportunitySettingsObject Opportunity { get; set; }

        public MapsSettingsObject Maps { get; set; }

        public AddressSettingsObject Address { get; set; }

        public TextProcessingSettingsObject TextProcessing { get; set; }

        public AppOverridesSettingsObject AppOverrides { get; set; }

        public CurrencySettingsObject Currency { get; set; }

        public CountrySettingsObject Countries { get; set; }

        public AppointmentSettingsObject Appointment { get; set; }

        public DocumentSettingsObject Document { get; set; }

        public NotificationSettingObject Notification { get; set; }

        public ServerSettings(IBackendSession backendSession)
        {
            _backendSession = backendSession;
        }

        /// <summary>
        /// As an explicit interface implementation, Set is reachable only through an
        /// IServerSettings reference. ToArray copies the sequence once, and each call replaces the
        /// previous array instead of merging into it.
        /// </summary>
        void IServerSettings.Set(IEnumerable<ServerProperty> serverProperties)
        {
            _serverProperties = serverProperties.ToArray();
        }

        public bool TryGet(string group, string key, out string value)
        {
            // Both parts compare ordinally with case ignored, and the first match wins, so any
            // later duplicates are never seen. For example, group 'calendar' with key
            // 'defaultview' finds a property stored as CALENDAR/DEFAULTVIEW.
            ServerProperty property = _serverProperties?.FirstOrDefault(property => string.Equals(property.Key, key, StringComparison.OrdinalIgnoreCase) && string.Equals(property.Group, group, StringComparison.OrdinalIgnoreCase));
            value = property?.Value;
            // A match with an empty value still returns false, with value set to that empty
            // string. No match gives a null value.
            return !string.IsNullOrEmpty(value);
        }
    }
}
