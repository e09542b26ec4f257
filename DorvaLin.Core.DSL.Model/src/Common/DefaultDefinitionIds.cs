/*
 * Well-known ids for apps, commands, contribution points, forms, header items, intents, icons and
 * widgets, grouped by kind in nested structs. Most ids are dotted and start with the id of an app
 * in Apps: Commands.New is Apps.Base plus ".new", and Forms.Table is "smartdesign.base.Table".
 * Some ids use prefixes that are not listed in Apps, such as "smartdesign.report" and
 * "smartdesign.report.base". The structs have no members beyond the constants and serve only as
 * namespaces.
 */
namespace DorvaLin.Core.DSL.Model.Common
{
    public static class DefaultDefinitionIds
    {
        public struct AppNetwork
        {
            public const string RootGroupId = "root";
        }

        /// <summary>
        /// Web and mobile variants of the same app have separate ids, as with WebHoliday and
        /// MobileHoliday, and they do not always share a prefix.
        /// </summary>
        public struct Apps
        {
            public const string Base = "smartdesign.base";
            public const string AppSelection = "smartdesign.appselection";
            /// <summary>
            /// Extends the AppSelection id with ".none", so it keeps that app's prefix.
            /// </summary>
            public const string EmptySelectedApp = "smartdesign.appselection.none";
            public const string Calendar = "smartdesign.calendar";
            public const string Document = "smartdesign.document";
            public const string Ebid = "smartdesign.ebid";
            public const string PhoneCalls = "smartdesign.phonecall";
            public const string PicassoSearch = "smartdesign.picassosearch";
            public const string Ticket = "smartdesign.ticket";
            public const string Expenses = "smartdesign.expenses";
            public const string Opportunity = "smartdesign.opportunity";
            public const string Address = "smartdesign.address";
            public const string WebCockpit = "smartdesign.cockpit";
            public const string WebSmartSearch = "smartdesign.smartsearch";
            public const string WebHoliday = "smartdesign.holiday";
            public const string WebMaps = "smartdesign.map";
            public const string WebSettings = "smartdesign.settings";
            /// <summary>
            /// CommandIconFilenames gives this app id to the hard-coded menu icon, together with
            /// MobileInternalIconIds.Overflow.
            /// </summary>
            public const string MobileInternal = "dorvalin.internal";
            /// <summary>
            /// Extends the WebCockpit id with ".mobile", unlike the other mobile apps, which use
            /// the "dorvalin" prefix.
            /// </summary>
            public const string MobileCockpit = "smartdesign.cockpit.mobile";
            public const string MobileHoliday = "dorvalin.holiday";
            public const string MobileMaps = "dorvalin.maps";
            public const string MobileSettings = "dorvalin.settings";
            public const string MobileSmartSearch = "dorvalin.smartsearch";
        }

        /// <summary>
        /// Command ids are the owning app's id plus a command name. The nested structs group
        /// commands by feature, and their ids follow the same app prefix rule.
        /// </summary>
        public struct Commands
        {
            public const string Cancel = "smartdesign.base.cancel";
            public const string New = "smartdesign.base.new";
            public const string ApplySelected = "dorvalin.internal.Apply";
            public const string Close = "dorvalin.internal.Close";
            public const string ShowDossierFilter = "dorvalin.internal.ShowDossierFilter";
            public const string ChangeMassDataSection = "dorvalin.internal.change_massdata_section";

            public struct Address
            {
                public const string NewFromBusinessCard = "smartdesign.address.new_from_businesscard";
                public const string VCardExport = "smartdesign.address.vcard_export";
            }
            public struct MobileCockpit
            {
                public const string NextDay = "smartdesign.cockpit.mobile.next_day";
                public const string PreviousDay = "smartdesign.cockpit.mobile.previous_day";
            }

            /// <summary>
            /// The mobile toggle and the web menu item belong to different apps even though both
            /// concern offline marking.
            /// </summary>
            public struct Offline
            {
                public const string MobileToggleOffline = "dorvalin.internal.toggle_offline";
                public const string WebMarkOfflineMenuItem = "smartdesign.base.menuitem_mark_offline";
            }

            /// <summary>
            /// The two ids differ only in the ".base" segment of the report prefix.
            /// </summary>
            public struct Report
            {
                public const string OpenInPopUp = "smartdesign.report.open_report_in_popup";
                public const string OpenInPopUpBase = "smartdesign.report.base.open_report_in_popup";
            }

            public struct Table
            {
                public const string SwitchTableDisplayMode = "dorvalin.internal.SwitchTableDisplayMode";
            }
        }

        /// <summary>
        /// Plain names without an app prefix, unlike the dotted ids elsewhere in this class.
        /// </summary>
        public struct ContributionPointIds
        {
            public const string ViewMenu = "viewMenu";
            public const string ActionMenu = "actionMenu";
            /// <summary>
            /// A separate id from the other menus, kept under a name marked as legacy.
            /// </summary>
            public const string LegacyPrimaryMenu = "primaryMenu";
            public const string NewMenu = "newMenu";
            public const string NewLinkedMenu = "newLinkedMenu";
            public const string LinkWithMenu = "linkWithMenu";
            public const string LinkWithNewMenu = "linkWithNewMenu";
        }

        public struct Forms
        {
            public const string AppSelection = "smartdesign.appselection.Appselection";
            public const string UnsupportedRecordForm = "dorvalin.internal.UnsupportedRecord";
            public const string Report = "smartdesign.report.Report";
            public const string ReportBase = "smartdesign.report.base.Report";
            public const string MobileCockpit = "smartdesign.cockpit.mobile.Cockpit";
            public const string Table = "smartdesign.base.Table";
            public const string DossierList = "smartdesign.base.DossierList";
        }

        public struct HeaderItemIds
        {
            public const string SearchFieldId = "searchfield_placeholder";
        }

        /// <summary>
        /// The intents in the nested Opportunity and Report structs carry their own app prefixes.
        /// </summary>
        public struct Intents
        {
            public const string ShowAppSelection = "smartdesign.appselection.ShowAppselection";
            public const string None = "smartdesign.base.None";
            public const string ShowSearch = "smartdesign.base.ShowSearch";
            public const string OpenRecord = "smartdesign.base.OpenRecord";
            public const string OpenRecordWithList = "smartdesign.base.OpenRecordWithList";
            public const string ShowTable = "smartdesign.base.ShowTable";
            public struct Opportunity
            {
                public const string OpenOpportunityPositionGroup = "smartdesign.opportunity.OpenOpportunityPositionGroup";
            }
            public struct Report
            {
                public const string OpenReport = "smartdesign.report.base.OpenReport";
            }
        }

        /// <summary>
        /// Icon ids inside the mobile internal app; CommandIconFilenames uses Overflow.
        /// </summary>
        public struct MobileInternalIconIds
        {
            public const string Camera = "camera";
            public const string Overflow = "overflow";
        }

        /// <summary>
        /// Icon ids in the base app. CommandIconFilenames' platform table uses all three of them as
        /// mapped values.
        /// </summary>
        public struct PlatformIconIds
        {
            public const string LeftArrow = "left-arrow";
            public const string New = "new";
            public const string RightArrow = "right-arrow";
        }

        public struct WebWidgetIds
        {
            public const string MyDay = "smartdesign.myday.MyDay";
        }
    }
}
