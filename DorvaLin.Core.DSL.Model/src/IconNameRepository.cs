/*
 * Translates icon names sent by the server into the client's own icon names in two independent
 * ways. MapIconName first normalises a server name: it drops the extension, lower-cases it, turns
 * hyphens into underscores and keeps the last path segment. It then looks the result up, returning
 * the normalised name itself when there is no mapping. GetCommandIconOverride instead looks a
 * command id up exactly and returns an empty string when nothing matches. Both tables are static
 * and only read after the class is initialised.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.DSL.Model
{
    /// <summary>
    /// Takes the official server iconName and returns client internal iconName.
    /// </summary>
    public static class IconNameRepository
    {
        /// <summary>
        /// Keys are lower-case with underscores, the form MapIconName produces, so only keys in
        /// that form can ever match. The initializer uses Add, so a duplicate key would throw when
        /// the class is first used. Entries that map a name to itself give the same result as the
        /// fallback.
        /// </summary>
        private static readonly IDictionary<string, string> _iconNameMappings = new Dictionary<string, string>
        {
            {"sl_toolbar_neu_24", "command_new"},
            {"svg_toolbar_new", "command_new"},

            {"sl_toolbar_delete_24", "command_delete"},
            {"svg_toolbar_delete", "command_delete"},

            {"cockpit_previous_button", "navigation_previous_button"},
            {"cockpit_next_button", "navigation_next_button"},

            {"command_calendar_select_date", "command_calendar_select_date"},

            {"menu_icon_24", "menu_icon_overflow"},
            {"command_calendar_refresh", "command_calendar_refresh"},
            {"svg_popup_window_24", "command_open_external"},

            {"url_24", "item_icon_document_type_url"},

            {"toolbar_link_toolbar_24", "command_linkwith"},
            {"svg_toolbar_link", "command_linkwith"},
            {"url_32", "item_icon_document_type_url"},
            {"url", "item_icon_document_type_url"},

            {"toolbar_report_toolbar_24", "command_generate_report"},
            {"svg_toolbar_report", "command_generate_report"},

            {"toolbar_contact_toolbar_24", "command_link_contact"},
            {"svg_toolbar_contact", "command_link_contact"},

            {"toolbar_document_toolbar_24", "command_link_document"},
            {"svg_toolbar_document", "command_link_document"},

            {"toolbar_show_in_map_toolbar_24", "command_show_in_map"},
            {"svg_toolbar_show_in_map", "command_show_in_map"},

            {"svg_toolbar_company", "command_create_company"},
            {"toolbar_company_toolbar_24", "command_create_company"},

            {"svg_radialmenu_radialmenu_mark_offline", "radialmenu_icon_favorize"},
            {"svg_radialmenu_radialmenu_unmark_offline", "radialmenu_icon_unfavorize"},
            {"svg_radialmenu_show_dossier", "radialmenu_icon_dossier"},
            {"radialmenu_show_dossier_radial_32_optimized", "radialmenu_icon_dossier"},
            {"svg_radialmenu_edit", "radialmenu_icon_edit"},
            {"radialmenu_edit_radial_32_optimized", "radialmenu_icon_edit"},
            {"svg_radialmenu_phone", "radialmenu_icon_phonecall"},
            {"radialmenu_phone_radial_32_optimized", "radialmenu_icon_phonecall"},
            {"svg_radialmenu_e_mail", "radialmenu_icon_mail"},
            {"radialmenu_e_mail_radial_32_optimized", "radialmenu_icon_mail"},
            {"svg_radialmenu_plan_phonecall", "radialmenu_icon_link_phonecall"},
            {"radialmenu_plan_phonecall_radial_32_optimized", "radialmenu_icon_link_phonecall"},
            {"svg_radialmenu_appointment", "radialmenu_icon_appointment"},
            {"radialmenu_appointment_radial_32_optimized", "radialmenu_icon_appointment"},
            {"svg_radialmenu_questionnaire", "radialmenu_icon_survey"},
            {"radialmenu_questionnaire_radial_32_optimized", "radialmenu_icon_survey"},
            {"svg_radialmenu_opportunity", "radialmenu_icon_opportunity"},
            {"radialmenu_opportunity_radial_32_optimized", "radialmenu_icon_opportunity"},
            {"svg_radialmenu_task", "radialmenu_icon_todo"},
            {"radialmenu_task_radial_32_optimized", "radialmenu_icon_todo"},
            {"svg_radialmenu_time_recording", "radialmenu_icon_timerecord"},
            {"radialmenu_time_recording_radial_32_optimized", "radialmenu_icon_timerecord"},
            {"svg_radialmenu_radialmenu_shortnote", "radialmenu_icon_memo"},
            {"svg_radialmenu_team_calendar", "radialmenu_icon_teamcalendar"},
            {"radialmenu_team_calendar_radial_32_optimized", "radialmenu_icon_teamcalendar"},
            {"svg_radialmenu_document_edit", "radialmenu_icon_document_edit"},
            {"svg_radialmenu_document", "radialmenu_icon_memo"},
            {"radialmenu_document_edit_radial_32_optimized", "radialmenu_icon_document_edit"},
            {"radialmenu_document_radial_32_optimized", "radialmenu_icon_memo"},
            {"svg_toolbar_expenses", "command_link_expenses"},
            {"svg_radialmenu_report", "radialmenu_icon_report"},
            {"svg_radialmenu_job", "radialmenu_icon_job"},
            {"svg_toolbar_add_recipient", "action_icon_add_address"},
            {"svg_toolbar_distribution_add", "action_icon_add_to_distribution_list"}
        };

        /// <summary>
        /// Example: "Icons/SVG-Toolbar-New.svg" becomes "Icons/SVG-Toolbar-New", then
        /// "icons/svg_toolbar_new", then "svg_toolbar_new", which maps to "command_new".
        /// "Custom-Icon.png" becomes "custom_icon" and, having no entry, is returned as is.
        /// </summary>
        public static string MapIconName(string serverIconName)
        {
            // Null and empty input both give an empty string rather than a name.
            if (string.IsNullOrEmpty(serverIconName))
            {
                return string.Empty;
            }

            // The cut is made at the first dot anywhere in the string, before path segments are
            // removed, so a dot in a folder name also ends the name there: "a.b/c.svg" becomes
            // "a".
            var extensionIndex = serverIconName.IndexOf('.');

            if (extensionIndex >= 0)
            {
                serverIconName = serverIconName.Substring(0, extensionIndex);
            }

            // Normalising before the lookup makes it insensitive to case and to hyphen versus
            // underscore.
            serverIconName = serverIconName.ToLowerInvariant().Replace('-', '_');

            if (serverIconName.Contains("/"))
            {
                // Keeps only the text after the last slash; a trailing slash leaves an empty
                // string, which has no entry and is returned as it is.
                serverIconName = serverIconName.Substring(serverIconName.LastIndexOf('/') + 1);
            }

            if (_iconNameMappings.TryGetValue(serverIconName, out var clientIconName))
            {
                return clientIconName;
            }

            // Unmapped names fall through in their normalised form, not as the server sent them.
            return serverIconName;
        }

        /// <summary>
        /// Keys are full command ids in their exact mixed case, and unlike icon names they are not
        /// normalised before lookup. Several commands share one icon; for example, the four address
        /// link commands all use "command_link_contact".
        /// </summary>
        private static readonly IDictionary<string, string> _commandIconOverrides = new Dictionary<string, string>
        {
            {"smartdesign.address.customer.linkToCustomer", "command_link_contact"},
            {"smartdesign.address.employee.linkToEmployee", "command_link_contact"},
            {"smartdesign.address.linkToContact", "command_link_contact"},
            {"smartdesign.address.supplier.linkToSupplier", "command_link_contact"},
            {"smartdesign.appointment.linkToAppointment", "command_link_appointment"},
            {"smartdesign.document.linkToDocument", "command_link_document"},
            {"smartdesign.email.linkToEmail", "command_link_email"},
            {"smartdesign.opportunity.linkToOpportunity", "command_link_opportunity"},
            {"smartdesign.phonecall.linkToPhonecall", "command_link_phonecall"},
            {"smartdesign.project.linkToProject", "command_link_project"},
            {"smartdesign.questionaire.linkToSurvey", "command_create_survey"},
            {"smartdesign.questionaire.open_survey_templates", "command_create_survey"},
            {"smartdesign.receipts.linkToReceipt", "command_link_receipt"},
            {"smartdesign.task.linkToTask", "command_link_job"},
            {"smartdesign.ticket.linkToTicket", "command_link_ticket"},
            {"smartdesign.todo.linkToTodo", "command_link_task"},
            {"smartdesign.product.linkToProduct", "command_link_product"},
            {"smartdesign.time.linkToTimerecord", "command_link_timerecord"},
            {"smartdesign.time.new_linked_timerecord", "command_link_timerecord"},
            {"smartdesign.productgroup.linkToProductGroup", "command_link_productgroup"},
            {"smartdesign.reportcommand.open_report_templates", "command_generate_report"},
            {"smartdesign.address.new_contact_person", "command_add_contact_person"},
            {"smartdesign.address.customer.new_contact_person_for_customer", "command_add_contact_person"},
            {"smartdesign.address.supplier.new_contact_person_for_supplier", "command_add_contact_person"}
        };

        public static string GetCommandIconOverride(string commandId)
        {
            if (_commandIconOverrides.TryGetValue(commandId, out var clientIconName))
            {
                return clientIconName;
            }

            return string.Empty;
        }
    }
}
