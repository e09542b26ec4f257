/*
 * Maps a command icon's parameters to a bundled resource name, where the first parameter is an
 * in-app handle and the second is an icon name. GetResourceIconDescriptor checks that in-app's own
 * table first and the shared platform table second. A miss or a null entry yields the fallback
 * descriptor, whose resource name is null here. Because that descriptor is marked as fallback, the
 * base class then looks for a remote icon. HasRemoteIcon refuses any icon whose hash is in the
 * blacklist. The tables are static and never changed after initialization, so every instance
 * shares them.
 */
#nullable enable

using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Resources;

namespace DorvaLin.Core.DSL.ViewModel.Resource.CraftyIcons
{
    /// <summary>
    /// CraftyIconResolvers creates this resolver for CrossCraftyIconType.Command without checking
    /// any feature flag.
    /// </summary>
    public class CraftyCommandIconResolver : CraftyIconResolver
    {
        /// <summary>
        /// Holds icon names shared by all in-apps. Keys use the default case-sensitive comparer, so
        /// "Delete" does not match "delete". A name ending in ".radialmenu" selects the
        /// context-menu variant: "edit" gives "command_edit" and "edit.radialmenu" gives
        /// "contextmenu_edit". Several names can share one resource, as "eye" and "show-activities"
        /// both give "command_view". Values are nullable and GetResourceIconDescriptor treats a
        /// null as the fallback, even though no entry here is null.
        /// </summary>
        private static readonly Dictionary<string, string?> PlatformIconResourceNames =
            new Dictionary<string, string?>
            {
                { "add-calendar-view", "command_calendar_add" },
                { "add-extended-list-view-24", "command_table_add" },
                { "add-list-view-24", "command_list_add" },
                { "bulk-edit", "command_bulkedit" },
                { "cancel", "command_cancel" },
                { "checkbox-on", "command_checkbox_on" },
                { "checkbox-off", "command_checkbox_off" },
                { "create-linked-object", "command_newlinked" },
                { "create-template", "command_template_add" },
                { "create-view", "command_view_add" },
                { "delete", "command_delete" },
                { "displaymode-menu", "command_displaymode_menu" },
                { "duplicate", "command_duplicate" },
                { "duplicate.radialmenu", "contextmenu_duplicate" },
                { "duplicate-with-links", "command_duplicate_with_links" },
                { "duplicate-with-links.radialmenu", "contextmenu_duplicate_with_links" },
                { "edit", "command_edit" },
                { "edit.radialmenu", "contextmenu_edit" },
                { "export", "command_export" },
                { "e-mail", "command_email" },
                { "expand", "command_expand" },
                { "eye", "command_view" },
                { "eyes", "command_views" },
                { "filter", "command_filter" },
                { "journal", "command_journal" },
                { "key-lock", "command_keylock" },
                { "left-arrow", "command_arrow_left" },
                { "link", "command_link" },
                { "list-view", "command_list" },
                { "mark_offline.radialmenu", "contextmenu_offline_mark" },
                { "new", "command_new" },
                { "not-favorite", "command_favorite_off" },
                { "open-new-tab.radialmenu", "contextmenu_tab_new" },
                { "pin-record", "command_pin_record" },
                { "pin-view", "command_pin_view" },
                { "print", "command_print" },
                { "refresh", "command_refresh" },
                { "remove-link", "command_link_remove" },
                { "right-arrow", "command_arrow_right" },
                { "show-activities", "command_view" },
                { "show-dossier.radialmenu", "contextmenu_dossier" },
                { "tag", "command_tag" },
                { "template", "command_template" },
                { "undelete", "command_undelete" },
                { "unmark_offline.radialmenu", "contextmenu_offline_unmark" },
            };

        /// <summary>
        /// Holds per-in-app entries keyed first by in-app handle and then by icon name, both
        /// case-sensitive. A null value makes that name return the fallback at once without
        /// consulting the platform table, so "smartdesign.document" with "cancel" gets the fallback
        /// rather than the platform's "command_cancel". A name an in-app does not list still
        /// reaches the platform table, so "smartdesign.address" with "delete" gets
        /// "command_delete". Some entries repeat a platform mapping, such as "filter" under
        /// "dorvalin.internal".
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string?>>
            InAppSpecificIconResourceNames =
                new Dictionary<string, Dictionary<string, string?>>
                {
                    {
                        "dorvalin.internal",
                        new Dictionary<string, string?>
                        {
                            { "business-card", "command_businesscard" },
                            { "camera", "command_camera" },
                            { "filter", "command_filter" },
                            { "filter-active", "command_filter_active" },
                            { "gallery", "command_gallery" },
                            { "mark-offline", "command_offline_mark" },
                            { "nfc", "command_nfc" },
                            { "overflow", "menu_icon_overflow" },
                            { "popup", "command_popup" },
                            { "qr", "command_qr" },
                            { "search", "command_search" },
                            { "table-columns", "command_table" },
                            { "table-summary", "command_list" },
                            { "unmark-offline", "command_offline_unmark" },
                            { "view-overflow", "menu_icon_viewoverflow" },
                        }
                    },
                    {
                        "smartdesign.address",
                        new Dictionary<string, string?>
                        {
                            { "activate-contact", "command_contact_activate" },
                            { "address-assistant", null },
                            { "company", "command_company" },
                            { "contact", "command_contact" },
                            { "copy-to-clipboard", null },
                            { "deactivate-contact", "command_contact_deactivate" },
                            { "duplicate-check", null },
                            { "e-mail.radialmenu", "contextmenu_email" },
                            { "phone.radialmenu", "contextmenu_phonecall" },
                            { "remove-assignment", null },
                            { "send-vcard", "command_contact_send" },
                            { "uvz", null },
                        }
                    },
                    {
                        "smartdesign.address.customer",
                        new Dictionary<string, string?>
                        {
                            { "contact", "command_contact" },
                        }
                    },
                    {
                        "smartdesign.appointment",
                        new Dictionary<string, string?>
                        {
                            { "appointment", "command_appointment" },
                            { "appointment.radialmenu", "contextmenu_appointment" },
                        }
                    },
                    {
                        "smartdesign.calendar",
                        new Dictionary<string, string?>
                        {
                            { "team-calendar.radialmenu", "contextmenu_user_team" },
                        }
                    },
                    {
                        "smartdesign.distribution",
                        new Dictionary<string, string?>
                        {
                            { "add-recipient", "command_user_add" },
                            { "distribution", "command_distributionlist" },
                            { "distribution-add", "command_distributionlist_add" },
                            { "distribution-remove", "command_distributionlist_remove" },
                            { "e-mail-campaign", null },
                            { "remove-recipient", "command_user_remove" },
                        }
                    },
                    {
                        "smartdesign.document",
                        new Dictionary<string, string?>
                        {
                            { "accept", null },
                            { "add-recipient", "command_user_add" },
                            { "camera", "command_camera" },
                            { "cancel", null },
                            { "document", "command_document" },
                            { "document.radialmenu", "contextmenu_document" },
                            { "document-edit.radialmenu.radialmenu", "contextmenu_document_edit" },
                            { "overwrite-document", "command_document_overwrite" },
                            { "remove-recipient", "command_user_remove" },
                            { "radialmenu_shortnote.radialmenu", "contextmenu_document" },
                        }
                    },
                    {
                        "smartdesign.event",
                        new Dictionary<string, string?>
                        {
                            { "appointment", "command_appointment" },
                            { "event", "command_event" },
                        }
                    },
                    {
                        "smartdesign.expenses",
                        new Dictionary<string, string?>
                        {
                            { "expenses", "command_expenses" },
                        }
                    },
                    {
                        "smartdesign.holiday",
                        new Dictionary<string, string?>
                        {
                            { "holiday-toolbar-24", "command_holiday" },
                        }
                    },
                    {
                        "smartdesign.lead",
                        new Dictionary<string, string?>
                        {
                            { "lead", "command_lead" },
                        }
                    },
                    {
                        "smartdesign.map",
                        new Dictionary<string, string?>
                        {
                            { "show-in-map", "command_map" },
                        }
                    },
                    {
                        "smartdesign.opportunity",
                        new Dictionary<string, string?>
                        {
                            { "opportunity", "command_opportunity" },
                            { "opportunity.radialmenu", "contextmenu_opportunity" },
                        }
                    },
                    {
                        "smartdesign.phonecall",
                        new Dictionary<string, string?>
                        {
                            { "contact.radialmenu", "contextmenu_contact" },
                            { "phone", "command_phone" },
                            { "phone.radialmenu", "contextmenu_phonecall" },
                            { "plan-phonecall.radialmenu", "contextmenu_phonecall_plan" },
                        }
                    },
                    {
                        "smartdesign.product",
                        new Dictionary<string, string?>
                        {
                            { "product", "command_product" },
                        }
                    },
                    {
                        "smartdesign.productgroup",
                        new Dictionary<string, string?>
                        {
                            { "product-group", "command_productgroup" },
                        }
                    },
                    {
                        "smartdesign.productusage",
                        new Dictionary<string, string?>
                        {
                            { "product-usage", "command_productusage" },
                        }
                    },
                    {
                        "smartdesign.project",
                        new Dictionary<string, string?>
                        {
                            { "project", "command_project" },
                        }
                    },
                    {
                        "smartdesign.questionaire",
                        new Dictionary<string, string?>
                        {
                            { "contact.radialmenu", "contextmenu_contact" },
                            { "questionnaire", "command_survey" },
                            { "questionnaire.radialmenu", "contextmenu_survey" },
                        }
                    },
                    {
                        "smartdesign.receipts",
                        new Dictionary<string, string?>
                        {
                            { "receipt", "command_receipt" },
                        }
                    },
                    {
                        "smartdesign.report.base",
                        new Dictionary<string, string?>
                        {
                            { "checkbox-square-active", null },
                            { "not-favorite", "command_favorite_off" },
                            { "popup-window", "command_popup" },
                        }
                    },
                    {
                        "smartdesign.reportcommand",
                        new Dictionary<string, string?>
                        {
                            { "report", "command_report" },
                            { "report.radialmenu", "contextmenu_report" },
                        }
                    },
                    {
                        "smartdesign.serviceagreement",
                        new Dictionary<string, string?>
                        {
                            { "service-agreement", "command_serviceagreement" },
                        }
                    },
                    {
                        "smartdesign.task",
                        new Dictionary<string, string?>
                        {
                            { "job", "command_job" },
                            { "job.radialmenu", "contextmenu_job" },
                        }
                    },
                    {
                        "smartdesign.ticket",
                        new Dictionary<string, string?>
                        {
                            { "ticket", "command_ticket" },
                        }
                    },
                    {
                        "smartdesign.time",
                        new Dictionary<string, string?>
                        {
                            { "time-recording", "command_timerecord" },
                            { "time-recording.radialmenu", "contextmenu_timerecord" },
                        }
                    },
                    {
                        "smartdesign.todo",
                        new Dictionary<string, string?>
                        {
                            { "task", "command_task" },
                            { "task.radialmenu", "contextmenu_task" },
                        }
                    },
                    {
                        "tortavel.itdtask",
                        new Dictionary<string, string?>
                        {
                            { "itdtask", "command_job" },
                            { "itdtask-milestone", "command_milestone" },
                            { "job.radialmenu", "contextmenu_job" },
                        }
                    },
                };

        /// <summary>
        /// HasRemoteIcon refuses a remote icon whose Hash is in this set, even when the base rules
        /// would allow it. Matching is exact and case-sensitive.
        /// </summary>
        private static readonly HashSet<string> BlacklistedIconHashes = new HashSet<string>
        {
            "cb68b08e53d4941701970d45bf404782",
        };

        /// <summary>
        /// With a null name, a fallback descriptor carries no resource name. The base class can
        /// still attach a remote icon; if it does not, the caller gets neither an image nor a name.
        /// </summary>
        protected override string? FallbackResourceName => null;

        /// <summary>
        /// Resolves in three steps. With no handle or the base handle, only the platform table
        /// applies. If the handle's own table lists the name, that entry wins. Any other handle
        /// falls through to the platform table. The base class calls this only when the icon has at
        /// least one parameter, so a missing name is caught by the check below.
        /// </summary>
        protected override CraftyResourceIconDescriptor GetResourceIconDescriptor(
            CrossCraftyIcon icon)
        {
            // Parameter 0 is the in-app handle and parameter 1 is the icon name.
            var inAppHandle = icon.GetParameterOrDefault(0);
            var resourceName = icon.GetParameterOrDefault(1);
            // Without a name neither table can be searched, whatever the handle is.
            if (string.IsNullOrEmpty(resourceName))
                return FallbackResourceIconDescriptor;

            // An empty handle and "smartdesign.base" are treated alike. For example,
            // "smartdesign.base" with "lead" gets the fallback, because "lead" is mapped only
            // under "smartdesign.lead".
            if (string.IsNullOrEmpty(inAppHandle) || inAppHandle == "smartdesign.base")
            {
                // A missing key and a null value both lead to the fallback.
                if (!PlatformIconResourceNames.TryGetValue(resourceName, out var platformIconResourceName) ||
                    platformIconResourceName == null)
                    return FallbackResourceIconDescriptor;

                return ResourceIconDescriptor(platformIconResourceName);
            }

            // Both lookups must succeed. An unknown handle, or a name absent from that in-app's
            // table, skips to the platform lookup below.
            if (InAppSpecificIconResourceNames.TryGetValue(inAppHandle, out var inAppIcons) &&
                inAppIcons.TryGetValue(resourceName, out var specificIconResourceName))
            {
                // A listed null ends the search here without trying the platform table, so the
                // in-app entry hides any platform mapping of the same name.
                if (specificIconResourceName == null)
                    return FallbackResourceIconDescriptor;

                return ResourceIconDescriptor(specificIconResourceName);
            }

            // Reached for a non-base handle whose table is missing or lacks the name, so
            // "tortavel.itdtask" with "print" gives "command_print".
            if (PlatformIconResourceNames.TryGetValue(resourceName, out var globalIconResourceName))
            {
                if (globalIconResourceName == null)
                    return FallbackResourceIconDescriptor;

                return ResourceIconDescriptor(globalIconResourceName);
            }

            // Neither table knows the name. For example, "smartdesign.product" with "camera" lands
            // here, because "camera" appears only under "dorvalin.internal" and
            // "smartdesign.document".
            return FallbackResourceIconDescriptor;
        }

        /// <summary>
        /// The base check runs first and requires a non-null icon with a non-empty Hash. Because of
        /// the short-circuit, IsBlacklistedIcon never receives a null icon.
        /// </summary>
        protected override bool HasRemoteIcon(CrossCraftyIcon icon)
        {
            return base.HasRemoteIcon(icon) && !IsBlacklistedIcon(icon);
        }

        /// <summary>
        /// Returns true only for a non-empty Hash listed in BlacklistedIconHashes.
        /// </summary>
        private bool IsBlacklistedIcon(CrossCraftyIcon icon)
        {
            return !string.IsNullOrEmpty(icon.Hash) && BlacklistedIconHashes.Contains(icon.Hash);
        }
    }
}
