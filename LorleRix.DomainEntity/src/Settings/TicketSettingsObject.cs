/*
 * TASK ticket settings: the time record type, the serial-number and contact flags, and the allowed
 * ticket types.
 */
using System;
using LorleRix.DomainEntity.Settings.SettingTypes;

namespace LorleRix.DomainEntity.Settings
{
    [PropertyBasedServerSettings(ObjectTypeName = "TASK")]
    public class TicketSettingsObject
    {
        [ServerProperty("Troubleticket", "ITDTIMEType")]
        public string TimeRecordType { get; set; } = "";

        [ServerProperty("Troubleticket", "ShowSerialNumber")]
        public bool ShowSerialNumber { get; set; } = true;

        [ServerProperty("Troubleticket", "AllowContact")]
        public bool AllowContact { get; set; }
        
        [ServerProperty("Troubleticket", "TroubleticketTyp")]
        public SettingSeparatedValueSet TicketTypes { get; } = new SettingSeparatedValueSet(',', new[] { '\'' }, StringComparer.OrdinalIgnoreCase);
    }
}
