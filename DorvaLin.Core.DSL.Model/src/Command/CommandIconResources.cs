/*
 * Converts icon names received from a server into local icon resource names, and looks up fixed
 * icon overrides by command id. MapIconName first tries the "platform:" table on the raw suffix.
 * It then normalizes the name: it cuts at the first dot, lowercases it, turns hyphens into
 * underscores and drops any path. The normalized name is looked up in IconNameMappings and
 * returned unchanged when it has no entry. GetCommandIconOverride works on its own and uses only
 * CommandIconOverrides. All three tables are static, read-only references that are filled once and
 * only read afterwards.
 */
using System;
using System.Collections.Generic;

namespace DorvaLin.Core.DSL.Model.Command
{
	/// <summary>
	/// Every member is static, so the mappings are shared by all callers in the process.
	/// </summary>
	public static class CommandIconResources
	{
		/// <summary>
		/// Keys must already be in normalized form (lowercase, underscores, no extension, no
		/// folder), because MapIconName normalizes the name before it looks anything up. A key with
		/// a dot or an uppercase letter could never match. Several server names map to the same
		/// local icon. For example, "sl_toolbar_neu_24" and "svg_toolbar_new" both give
		/// "command_new".
		/// </summary>
		private static readonly IDictionary<string, string> IconNameMappings = new Dictionary<string, string>
		{
			//Toolbar
			{ "sl_toolbar_neu_24", "command_new" },
			{ "svg_toolbar_new", "command_new" },

			{ "toolbar_link_toolbar_24", "command_linkwith"},
			{ "svg_toolbar_link", "command_linkwith"},

			{ "svg_toolbar_create_linked_object", "command_newlinked"},

			{ "sl_toolbar_delete_24", "command_delete"},
			{ "svg_toolbar_delete", "command_delete"},

			// Link with
			{ "svg_toolbar_event", "command_link_event"},
			{ "svg_toolbar_appointment", "command_link_appointment"},
			{ "svg_toolbar_job", "command_link_job"},
			{ "svg_toolbar_task", "command_link_task"},
			{ "svg_toolbar_product_usage", "command_link_productusage"},

			//Calendar
			{ "command_calendar_select_date", "command_calendar_select_date"},
			{ "menu_icon_24", "menu_icon_overflow"},
			{ "command_calendar_refresh", "command_calendar_refresh"},

			// Url
			{ "svg_popup_window_24", "command_open_external" },
			{ "url_24", "item_icon_document_type_url" },
			{ "url_32", "item_icon_document_type_url" },
			{ "url", "item_icon_document_type_url" },

			// Generate Report
			{ "toolbar_report_toolbar_24", "command_generate_report" },
			{ "svg_toolbar_report", "command_generate_report" },

			// Link with
			{ "toolbar_contact_toolbar_24", "command_link_contact" },
			{ "svg_toolbar_contact", "command_link_contact" },

			{ "toolbar_document_toolbar_24", "command_link_document" },
			{ "svg_toolbar_document", "command_link_document" },

			{ "toolbar_show_in_map_toolbar_24", "command_show_in_map" },
			{ "svg_toolbar_show_in_map", "command_show_in_map" },

			{ "svg_toolbar_company", "command_create_company" },
			{ "toolbar_company_toolbar_24", "command_create_company" },
			{ "svg_toolbar_overwrite_document", "command_document_overwrite" },
			{ "svg_toolbar_export", "command_document_export" },
			// Radialmenu
			{ "svg_radialmenu_radialmenu_mark_offline", "radialmenu_icon_favorize" },
			{ "svg_radialmenu_radialmenu_unmark_offline", "radialmenu_icon_unfavorize" },

			{ "svg_radialmenu_show_dossier", "radialmenu_icon_dossier" },
			{ "radialmenu_show_dossier_radial_32_optimized", "radialmenu_icon_dossier" },

			{ "svg_radialmenu_edit", "radialmenu_icon_edit" },
			{ "radialmenu_edit_radial_32_optimized", "radialmenu_icon_edit" },

			{ "svg_radialmenu_phone", "radialmenu_icon_phonecall" },
			{ "radialmenu_phone_radial_32_optimized", "radialmenu_icon_phonecall" },

			{ "svg_radialmenu_e_mail", "radialmenu_icon_mail" },
			{ "radialmenu_e_mail_radial_32_optimized", "radialmenu_icon_mail" },

			{ "svg_radialmenu_plan_phonecall", "radialmenu_icon_link_phonecall" },
			{ "radialmenu_plan_phonecall_radial_32_optimized", "radialmenu_icon_link_phonecall" },

			{ "svg_radialmenu_appointment", "radialmenu_icon_appointment" },
			{ "radialmenu_appointment_radial_32_optimized", "radialmenu_icon_appointment" },

			{ "svg_radialmenu_questionnaire", "radialmenu_icon_survey" },
			{ "radialmenu_questionnaire_radial_32_optimized", "radialmenu_icon_survey" },

			{ "svg_radialmenu_opportunity", "radialmenu_icon_opportunity" },
			{ "radialmenu_opportunity_radial_32_optimized", "radialmenu_icon_opportunity" },

			{ "svg_radialmenu_task", "radialmenu_icon_todo" },
			{ "radialmenu_task_radial_32_optimized", "radialmenu_icon_todo" },

			{ "svg_radialmenu_time_recording", "radialmenu_icon_timerecord" },
			{ "radialmenu_time_recording_radial_32_optimized", "radialmenu_icon_timerecord" },

			{ "svg_radialmenu_radialmenu_shortnote", "radialmenu_icon_memo" },

			{ "svg_radialmenu_team_calendar", "radialmenu_icon_teamcalendar" },
			{ "radialmenu_team_calendar_radial_32_optimized", "radialmenu_icon_teamcalendar" },

			{ "svg_radialmenu_document_edit", "radialmenu_icon_document_edit" },

			{ "svg_radialmenu_document", "radialmenu_icon_memo" },
			{ "radialmenu_document_edit_radial_32_optimized", "radialmenu_icon_document_edit" },
			{ "radialmenu_document_radial_32_optimized", "radialmenu_icon_memo" },

			// Link with
			{ "svg_toolbar_expenses", "command_link_expenses" },

			{ "svg_radialmenu_report", "radialmenu_icon_report" },

			{ "svg_radialmenu_job", "radialmenu_icon_job" },

			{ "svg_toolbar_add_recipient", "action_icon_add_address" },

			{ "svg_toolbar_distribution_add", "action_icon_add_to_distribution_list" },

			{ "svg_toolbar_time_recording", "command_link_timerecord" },

			{ "itdtask", "command_link_task" },
			{ "itdtask_milestone", "command_link_task_milestone" },

			{ "camera", "command_photo" },

			{ "svg_toolbar_ticket", "command_link_ticket" },

			{ "activate_contact", "command_address_activate" },

			{ "deactivate_contact", "command_address_deactivate" }
		};

		private static readonly IDictionary<string, string> CommandIconOverrides = new Dictionary<string, string>
		{
			//Link with
			{ "smartdesign.address.customer.linkToCustomer", "command_link_contact" },
			{ "smartdesign.address.employee.linkToEmployee", "command_link_contact" },
			{ "smartdesign.address.linkToContact", "command_link_contact" },
			{ "smartdesign.address.supplier.linkToSupplier", "command_link_contact" },

			{ "smartdesign.appointment.linkToAppointment", "command_link_appointment" },

			{ "smartdesign.distribution.linkToDistribution", "command_link_distributionlist" },

			{ "smartdesign.document.linkToDocument", "command_link_document" },

			{ "smartdesign.email.linkToEmail", "command_link_email" },

			{ "smartdesign.holiday.linkToHoliday", "command_link_holiday" },

			{ "smartdesign.lead.linkToLead", "command_link_lead" },

			{ "smartdesign.opportunity.linkToOpportunity", "command_link_opportunity" },

			{ "smartdesign.phonecall.linkToPhonecall", "command_link_phonecall" },

			{ "smartdesign.project.linkToProject", "command_link_project" },

			{ "smartdesign.questionaire.linkToSurvey", "command_create_survey" },
			{ "smartdesign.questionaire.open_survey_templates", "command_create_survey" },

			{ "smartdesign.receipts.linkToReceipt", "command_link_receipt" },

			{ "smartdesign.serviceagreement.linkToServiceAgreement", "command_link_service_agreement" },

			{ "smartdesign.task.linkToTask", "command_link_job" },

			{ "smartdesign.todo.linkToTodo", "command_link_task" },

			{ "smartdesign.product.linkToProduct", "command_link_product" },

			{ "smartdesign.time.linkToTimerecord", "command_link_timerecord" },
			{ "smartdesign.time.new_linked_timerecord", "command_link_timerecord" },

			{ "smartdesign.productgroup.linkToProductGroup", "command_link_productgroup" },

			{ "smartdesign.reportcommand.open_report_templates", "command_generate_report" },

			{ "smartdesign.address.new_contact_person", "command_add_contact_person" },
			{ "smartdesign.address.customer.new_contact_person_for_customer", "command_add_contact_person" },
			{ "smartdesign.address.supplier.new_contact_person_for_supplier", "command_add_contact_person" },

			{ "smartdesign.address.new_from_businesscard", "command_photo" },
			{ "smartdesign.address.new_linked_from_businesscard", "command_photo" },

			{ "smartdesign.productusage.linkToProductUsage", "command_link_productusage" },

			{ "smartdesignx.idea.linkToIdea", "command_link_idea" },
			{ "xcustom.ideen.linkToIdeen", "command_link_idea" }
		};

		/// <summary>
		/// Looked up on the text after "platform:" before any dot is removed, which is why keys
		/// such as "duplicate.radialmenu" can keep their dot. This lookup is case-sensitive because
		/// lowercasing happens later.
		/// </summary>
		private static readonly IDictionary<string, string> PlatformIcons = new Dictionary<string, string>
		{
			{ "duplicate", "command_duplicate" },
			{ "duplicate_with_links", "command_duplicate_with_links" },
			{ "duplicate.radialmenu", "radialmenu_icon_duplicate" },
			{ "duplicate_with_links.radialmenu", "radialmenu_icon_duplicate_with_links" }
		};

		/// <summary>
		/// Tries the platform table first, then normalizes the name and looks up the general table.
		/// It returns the normalized name when neither table has an entry, so a non-empty input
		/// never yields null.
		/// </summary>
		public static string MapIconName(string serverIconName)
		{
			// Null and empty input both give an empty string, not null.
			if (string.IsNullOrEmpty(serverIconName))
				return string.Empty;

			// The prefix check is ordinal and case-sensitive, so "Platform:duplicate" skips this
			// branch and is handled as an ordinary name.
			if (serverIconName.StartsWith("platform:", StringComparison.Ordinal))
			{
				// If the platform lookup misses, the name continues without its prefix. For
				// example, "platform:Duplicate.radialmenu" misses because of the uppercase D, is
				// cut to "Duplicate", lowercased to "duplicate", and returned as "duplicate"
				// because the general table has no such key.
				serverIconName = serverIconName.Substring("platform:".Length);

				if (PlatformIcons.TryGetValue(serverIconName, out var platformIcon))
					return platformIcon;
			}

			// Cuts at the first dot, not the last, so "url.24.png" becomes "url". That is then
			// mapped to "item_icon_document_type_url".
			var extensionIndex = serverIconName.IndexOf('.');

			if (extensionIndex >= 0)
				serverIconName = serverIconName.Substring(0, extensionIndex);

			// Lowercasing and hyphen replacement let names such as "URL-24" match the key
			// "url_24".
			serverIconName = serverIconName.ToLowerInvariant().Replace('-', '_');

			// Keeps only the part after the last slash. For example,
			// "icons/Toolbar/svg-toolbar-new.svg" becomes "icons/Toolbar/svg-toolbar-new" after
			// the dot cut, then "icons/toolbar/svg_toolbar_new", then "svg_toolbar_new", which
			// maps to "command_new".
			if (serverIconName.Contains("/"))
				serverIconName = serverIconName.Substring(serverIconName.LastIndexOf('/') + 1);

			if (IconNameMappings.TryGetValue(serverIconName, out var mappedIconName))
				return mappedIconName;

			// An unmapped name is passed through in its normalized form, so a name like
			// "My-Icon.png" comes back as "my_icon".
			return serverIconName;
		}

		/// <summary>
		/// commandId must not be null, because Dictionary.TryGetValue throws ArgumentNullException
		/// for a null key.
		/// </summary>
		public static string GetCommandIconOverride(string commandId)
		{
			if (CommandIconOverrides.TryGetValue(commandId, out var iconName))
				return iconName;

			// An empty string, not null, means the command has no override.
			return string.Empty;
		}
	}
}
