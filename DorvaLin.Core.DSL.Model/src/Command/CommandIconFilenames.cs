/*
 * Turns a command's icon filename into an app id and an icon id, or reports that it cannot. The
 * main method checks one hard-coded menu icon first, then renames legacy filenames, then looks the
 * name up in the platform table, which assigns the icon to the base app. If none of these match
 * and a source app id is given, the name is looked up in the in-app exception table or converted
 * by prefix rules, and the icon belongs to that source app. The three tables are read-only static
 * state, and the order of lookups decides which table wins.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Common;

namespace DorvaLin.Core.DSL.Model.Command
{
    /// <summary>
    /// Every lookup uses the default case-sensitive string comparer, so "Pencil.png" matches no
    /// key.
    /// </summary>
    internal static class CommandIconFilenames
    {
        /// <summary>
        /// Renames old filenames to current ones, applied once and never chained. The new name then
        /// goes through the later steps: "pencil.png" becomes "svg_toolbar_edit.svg", which the
        /// platform table maps to "edit" in the base app, while "sl_toolbar_document_24.svg"
        /// becomes "svg_toolbar_document.svg" and is only resolved by prefix conversion. Several
        /// keys can share one target, as both neu keys map to "svg_toolbar_new.svg".
        /// </summary>
        private static readonly Dictionary<string, string> LegacyFilenameMappings = new Dictionary<string, string>
        {
            { "images/SL-toolbar-Neu-24.svg", "svg_toolbar_new.svg" },
            { "pencil.png", "svg_toolbar_edit.svg" },
            { "radialmenu_appointment_radial_32_optimized.svg", "svg_radialmenu_appointment.svg" },
            { "radialmenu_contact_radial_32_optimized.svg", "svg_radialmenu_contact.svg" },
            { "radialmenu_document_edit_radial_32_optimized.svg", "svg_radialmenu_document_edit.svg" },
            { "radialmenu_document_radial_32_optimized.svg", "svg_radialmenu_document.svg" },
            { "radialmenu_edit_radial_32_optimized.svg", "svg_radialmenu_edit.svg" },
            { "radialmenu_e_mail_radial_32_optimized.svg", "svg_radialmenu_e_mail.svg" },
            { "radialmenu_job_radial_32_optimized.svg", "svg_radialmenu_job.svg" },
            { "radialmenu_open_new_tab_radial_32_optimized.svg", "svg_radialmenu_open_new_tab.svg" },
            { "radialmenu_opportunity_radial_32_optimized.svg", "svg_radialmenu_opportunity.svg" },
            { "radialmenu_phone_radial_32_optimized.svg", "svg_radialmenu_phone.svg" },
            { "radialmenu_plan_phonecall_radial_32_optimized.svg", "svg_radialmenu_plan_phonecall.svg" },
            { "radialmenu_questionnaire_radial_32_optimized.svg", "svg_radialmenu_questionnaire.svg" },
            { "radialmenu_show_dossier_radial_32_optimized.svg", "svg_radialmenu_show_dossier.svg" },
            { "radialmenu_task_radial_32_optimized.svg", "svg_radialmenu_task.svg" },
            { "radialmenu_team_calendar_radial_32_optimized.svg", "svg_radialmenu_team_calendar.svg" },
            { "radialmenu_time_recording_radial_32_optimized.svg", "svg_radialmenu_time_recording.svg" },
            { "sl_toolbar_delete_24.svg", "svg_toolbar_delete.svg" },
            { "sl_toolbar_document_24.svg", "svg_toolbar_document.svg" },
            { "sl_toolbar_neu_24.svg", "svg_toolbar_new.svg" },
            { "svg_address_assistent_24.svg", "svg_toolbar_address_assistant.svg" },
            { "svg_checkbox_24.svg", "svg_checkbox_checkbox_on.svg" },
            { "svg_checkbox_off_24.svg", "svg_checkbox_checkbox_off.svg" },
            { "svg_duplicate_check_24.svg", "svg_toolbar_duplicate_check.svg" },
            { "svg_export_toolbar_24.svg", "svg_toolbar_export.svg" },
            { "svg_popup_window_24.svg", "svg_toolbar_popup_window.svg" },
            { "svg_print_toolbar_24.svg", "svg_toolbar_print.svg" },
            { "svg_remove_link_toolbar_24.svg", "svg_toolbar_remove_link.svg" },
            { "svg_search_infobox_24.svg", "svg_toolbar_edit.svg" },
            { "svg_toolbar_filter_24.svg", "svg_toolbar_filter.svg" },
            { "svg_toolbar_report_not_favorite.svg", "svg_toolbar_not_favorite.svg" },
            { "toolbar_company_toolbar_24.svg", "svg_toolbar_contact.svg" },
            { "toolbar_contact_toolbar_24.svg", "svg_toolbar_contact.svg" },
            { "toolbar_document_toolbar_24.svg", "svg_toolbar_document.svg" },
            { "toolbar_link_toolbar_24.svg", "svg_toolbar_link.svg" },
            { "toolbar_report_toolbar_24.svg", "svg_toolbar_report.svg" },
            { "toolbar_show_in_map_toolbar_24.svg", "svg_toolbar_show_in_map.svg" }
        };

        /// <summary>
        /// Icons owned by the base app. This table is checked before prefix conversion, so its
        /// entries win even for convertible names: "svg_toolbar_key_lock_24.svg" yields "key-lock"
        /// rather than the converted "key-lock-24", and the app id is the base app instead of the
        /// source app.
        /// </summary>
        private static readonly Dictionary<string, string> PlatformIconFilenameMappings = new Dictionary<string, string>
        {
            { "bulk_edit_24.svg", "bulk-edit" },
            { "journal.svg", "journal" },
            { "svg_arrow_wizard_left_arrow.svg", DefaultDefinitionIds.PlatformIconIds.LeftArrow },
            { "svg_arrow_wizard_right_arrow.svg", DefaultDefinitionIds.PlatformIconIds.RightArrow },
            { "svg_checkbox_checkbox_off.svg", "checkbox-off" },
            { "svg_checkbox_checkbox_on.svg", "checkbox-on" },
            { "svg_miscellaneous_expand.svg", "expand" },
            { "svg_radialmenu_edit.svg", "edit.radialmenu" },
            { "svg_radialmenu_open_new_tab.svg", "open-new-tab.radialmenu" },
            { "svg_radialmenu_radialmenu_mark_offline.svg", "mark_offline.radialmenu" },
            { "svg_radialmenu_radialmenu_unmark_offline.svg", "unmark_offline.radialmenu" },
            { "svg_radialmenu_show_dossier.svg", "show-dossier.radialmenu" },
            { "svg_toolbar_create_linked_object.svg", "create-linked-object" },
            { "svg_toolbar_delete.svg", "delete" },
            { "svg_toolbar_edit.svg", "edit" },
            { "svg_toolbar_e_mail.svg", "e-mail" },
            { "svg_toolbar_export.svg", "export" },
            { "svg_toolbar_filter.svg", "filter" },
            { "svg_toolbar_key_lock_24.svg", "key-lock" },
            { "svg_toolbar_link.svg", "link" },
            { "svg_toolbar_new.svg", DefaultDefinitionIds.PlatformIconIds.New },
            { "svg_toolbar_print.svg", "print" },
            { "svg_toolbar_refresh.svg", "refresh" },
            { "svg_toolbar_remove_link.svg", "remove-link" },
            { "svg_toolbar_show_activities.svg", "show-activities" },
            { "svg_toolbar_tag.svg", "tag" },
        };

        /// <summary>
        /// Icon ids in the source app for names that prefix conversion cannot handle: names without
        /// ".svg", ".png" files, or svg names without a toolbar or radial menu prefix. It is
        /// consulted only when a source app id is present.
        /// </summary>
        private static readonly Dictionary<string, string> InAppIconFilenameExceptions = new Dictionary<string, string>
        {
            { "activate_contact", "activate-contact" },
            { "deactivate_contact", "deactivate-contact" },
            { "document_accept.png", "accept" },
            { "document_cancel.png", "cancel" },
            { "itdtask", "itdtask" },
            { "itdtask_milestone", "itdtask-milestone" },
            { "svg_checkbox_checkbox_square_active.svg", "checkbox-square-active" },
            { "svg_miscellaneous_uvz.svg", "uvz" },
        };

        /// <summary>
        /// Returns true with both out values set, or false with both left null. Call it with the
        /// source app id of the defining command so that in-app icons can be attributed.
        /// </summary>
        internal static bool TryMapIconFilenameToIconId(string iconFilename, string sourceInAppId, out string iconInAppId, out string iconId)
        {
            // The outs are cleared first so that every false return leaves them null.
            iconInAppId = null;
            iconId = null;

            if (string.IsNullOrEmpty(iconFilename))
            {
                return false;
            }

            // An exact ordinal match. It runs before the legacy rename and needs no source app id,
            // so this icon resolves even when sourceInAppId is empty.
            if (iconFilename.Equals("images/menu-icon-24.svg"))
            {
                iconInAppId = DefaultDefinitionIds.Apps.MobileInternal;
                iconId = DefaultDefinitionIds.MobileInternalIconIds.Overflow;
                return true;
            }

            string legacyFilename;
            // After this point the renamed filename replaces the original for every later lookup.
            if (LegacyFilenameMappings.TryGetValue(iconFilename, out legacyFilename))
            {
                iconFilename = legacyFilename;
            }

            string platformIconId;
            if (PlatformIconFilenameMappings.TryGetValue(iconFilename, out platformIconId))
            {
                iconInAppId = DefaultDefinitionIds.Apps.Base;
                iconId = platformIconId;
                return true;
            }

            // Without a source app, no in-app icon can be attributed, so even a convertible name
            // such as "svg_toolbar_tag2.svg" returns false here.
            if (string.IsNullOrEmpty(sourceInAppId))
            {
                return false;
            }

            string inAppIconId;
            if (InAppIconFilenameExceptions.TryGetValue(iconFilename, out inAppIconId))
            {
                iconInAppId = sourceInAppId;
                iconId = inAppIconId;
                return true;
            }

            // The helper sets iconId to null when it fails, so a false return here keeps both outs
            // null.
            if (TryConvertIconFilenameToIconId(iconFilename, out iconId))
            {
                iconInAppId = sourceInAppId;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Accepts only names that end in ".svg" and start with the radial menu or toolbar prefix.
        /// It strips the prefix and the suffix and turns underscores into hyphens.
        /// </summary>
        private static bool TryConvertIconFilenameToIconId(string iconFilename, out string iconId)
        {
            iconId = null;

            // An ordinal check, so ".SVG" is rejected.
            if (!iconFilename.EndsWith(".svg", StringComparison.Ordinal))
            {
                return false;
            }

            // The second Substring argument is a length. For "svg_toolbar_show_in_map.svg" (27
            // chars), the length is 27 - 12 - 4 = 11, giving "show_in_map" and then "show-in-map".
            // A name made only of prefix and ".svg" yields an empty id and still returns true.
            string ConvertIconFilenameToIconId(string filename, string prefix)
            {
                int endOfIconIdIndex = filename.Length - prefix.Length - ".svg".Length;
                return filename.Substring(prefix.Length, endOfIconIdIndex).Replace('_', '-');
            }

            if (iconFilename.StartsWith("svg_radialmenu_", StringComparison.Ordinal))
            {
                // Adds a ".radialmenu" suffix: "svg_radialmenu_plan_phonecall.svg" becomes
                // "plan-phonecall.radialmenu".
                iconId = $"{ConvertIconFilenameToIconId(iconFilename, "svg_radialmenu_")}.radialmenu";
                return true;
            }

            if (iconFilename.StartsWith("svg_toolbar_", StringComparison.Ordinal))
            {
                iconId = ConvertIconFilenameToIconId(iconFilename, "svg_toolbar_");
                return true;
            }

            // Other svg names, such as "svg_miscellaneous_expand.svg" when it is missing from the
            // tables, return false.
            return false;
        }
    }
}
