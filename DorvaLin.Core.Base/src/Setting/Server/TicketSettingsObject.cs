/*
 * Collects ticket settings, most bound to the Gw backend. Flags, ints and strings take defaults
 * where set, such as true flags, counters of 1 and an empty type string. Comma-separated lists
 * become get-only SettingSeparatedValueSet instances: the two type lists use a single quote and an
 * ignore-case comparer, and the two group lists use a double quote and no comparer. A per-team
 * mapping is a SettingDictionary whose group ends in '/%'.
 */
using LorleRix.DomainEntity.Dossier;

using LorleRix.Backend.Server;
using DorvaLin.Core.Base.Setting.Server.Property;
using System;

namespace DorvaLin.Core.Base.Setting.Server
{
    [PropertyBasedServerSettings(ObjectTypeName = "TASK")]
    public class TicketSettingsObject
    {
        /// <summary>
        /// Most entries share the group 'Troubleticket'. ServerSettings.TryGet matches groups
        /// ignoring case, but the two group-list entries further down use 'Troubletickets', which
        /// is a separate group.
        /// </summary>
        [ServerProperty("Troubleticket", "AllowContact", Backend = XrmBackend.Gw)]
        public bool AllowProductUsageForContactPersons { get; set; }

        [ServerProperty("Troubleticket", "KundeMelder", Backend = XrmBackend.Gw)]
        public bool AllowServiceAgreementsForContactPersons { get; set; }

        /// <summary>
        /// Null until assigned, since there is no initializer. Compare TimeRecordType, which starts
        /// as an empty string.
        /// </summary>
        [ServerProperty("Troubleticket", "CommunicationEmailField", Backend = XrmBackend.Gw)]
        public string CommunicationEmailField { get; set; }

        /// <summary>
        /// Neither notify-dialog flag names a backend, so BackendSpecified is false for both,
        /// unlike every other entry in this class.
        /// </summary>
        [ServerProperty("Troubleticket", "ShowNotificationDialogAfterNewWeb")]
        public bool ShowNotifySubmitterDialogOnCreate { get; set; }

        [ServerProperty("Troubleticket", "ShowNotificationDialogAfterEditWeb")]
        public bool ShowNotifySubmitterDialogOnEdit { get; set; }

        [ServerProperty("Helpdesk/Customization", "DisableProductUsageFilter", Backend = XrmBackend.Gw)]
        public bool ProductUsageFilterDisabled { get; set; }

        [ServerProperty("Troubleticket", "SelectServiceAgreements", Backend = XrmBackend.Gw)]
        public bool AutomaticallySelectServiceAgreements { get; set; }

        /// <summary>
        ///  this value is set for server side setting 'TakeoverRequestFromEmail'
        ///  we don't suppost the fisrt value because it is for something different from this version.
        ///  0: disable editing
        ///  1: enable editing
        /// </summary>
        [ServerProperty("Troubleticket", "TakeoverRequestFromEmail", Backend = XrmBackend.Gw)]
        public int TakeoverRequestFromEmailMode { get; set; }

        /// <summary>
        /// Default type for new troubletickets.
        /// </summary>
        [ServerProperty("Troubleticket", "DefaultTicketArt", Backend = XrmBackend.Gw)]
        public string DefaultTicketType { get; set; }

        /// <summary>
        /// Default Status 
        /// </summary>
        [ServerProperty("Troubleticket", "Statusangenommen", Backend = XrmBackend.Gw)]
        public string StatusForNewTickets { get; set; }

        /// <summary>
        /// Value for filtering support projects
        /// FILTER E.g. SERVICEPROJECT
        /// </summary>
        [ServerProperty("Troubleticket", "SupportType", Backend = XrmBackend.Gw)]
        public string SupportProjectType { get; set; }

        /// <summary>
        /// Value for filtering support projects
        /// KEYWORD E.g. 'SERVICE'
        /// </summary>
        [ServerProperty("Troubleticket", "SupportKeyword", Backend = XrmBackend.Gw)]
        public string SupportProjectKeyword { get; set; }

        /// <summary>
        /// Option name: TroubleticketTyp
        /// </summary>
        [ServerProperty("Troubleticket", "TroubleticketTyp", Backend = XrmBackend.Gw)]
        public SettingSeparatedValueSet TicketTypes { get; } = new SettingSeparatedValueSet(',', new[] { '\'' }, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The empty-string default means readers get "" rather than null when nothing is assigned.
        /// </summary>
        [ServerProperty("Troubleticket", "ITDTIMEType", Backend = XrmBackend.Gw)]
        public string TimeRecordType { get; set; } = "";

        /// <summary>
        /// Troubleticketart`s error cause Server Setting: TROUBLETICTYP.troubleticket_art_list 
        /// </summary>
        [ServerProperty("Troubleticket", "Ticketart", Backend = XrmBackend.Gw)]
        public SettingSeparatedValueSet TicketTypesWithErrorCause { get; } = new SettingSeparatedValueSet(',', new[] { '\'' }, StringComparer.OrdinalIgnoreCase);

        // 
        // Seiral Number is created and setable in the standard frontend
        //
        [ServerProperty("Troubleticket", "ShowSerialNumber", Backend = XrmBackend.Gw)]
        public bool ShowSerialNumber { get; set; } = true;

        /// <summary>
        /// Starts true like ShowSerialNumber above, so both read true on an unassigned object.
        /// </summary>
        [ServerProperty("Troubleticket", "UseCustomerServiceAgreements", Backend = XrmBackend.Gw)]
        public bool UseCustomerServiceAgreements { get; set; } = true;

        /// <summary>
        /// tnGroupsListTicket
        /// </summary>
        [ServerProperty("Troubletickets", "TNGroupsListTicket", Backend = XrmBackend.Gw)]
        public SettingSeparatedValueSet TicketGroups { get; } = new SettingSeparatedValueSet(',', new[] { '"' }, null);

        /// <summary>
        /// tnGroupsListLevel1
        /// </summary>
        [ServerProperty("Troubletickets", "TNGroupsListLevel1", Backend = XrmBackend.Gw)]
        public SettingSeparatedValueSet Level1Groups { get; } = new SettingSeparatedValueSet(',', new[] { '"' }, null);

        /// <summary>
        /// This dictionary is get-only and created with the object. Its group ends in '/%', like
        /// the expense dictionaries.
        /// </summary>
        [ServerProperty("TicketSupportMapping/%", "Options", Backend = XrmBackend.Gw)]
        public SettingDictionary<string> DefaultTeams { get; } = new SettingDictionary<string>();

        /// <summary>
        /// Without this initializer the property would read int's default of 0 on an unassigned
        /// object.
        /// </summary>
        [ServerProperty("Troubleticket", "TakeoverNotesPhonecall", Backend = XrmBackend.Gw)]
        public int TakeoverNotesPhonecall { get; set; } = 1; //default = 1

        [ServerProperty("Troubleticket", "TakeoverNotesEmail", Backend = XrmBackend.Gw)]
        public int TakeoverNotesEmail { get; set; } = 1; //default = 1

        [ServerProperty("Troubleticket", "STDPriority", Backend = XrmBackend.Gw)]
        public string StandardPriority { get; set; } = "Mittel"; //default = Medium
    }
}
