/*
 * Holds built-in radial menu data: a table of definitions keyed by menu item id, and static lists
 * of items for each object type. Each definition holds a rank, a localized label, an icon file and
 * a create flag. CoreDataObject.GetItemsForObjectTypeName picks the item list for a type, and each
 * Item's Id is the key for finding its Definition in Definitions. CoreViewObject holds one fixed
 * list with only the offline mark and unmark items. All tables are built from literals, and the
 * code shown never changes them.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Resource.Strings;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.RadialMenu
{
	public class RadialMenuFallbackItemRepository
	{
		/// <summary>
		/// This is an instance field, so each repository instance builds its own dictionary and
		/// reads the Strings labels when it is constructed. A Strings value that changes later is
		/// only seen by a new instance. Every Id used in the item lists below has a key here. Ranks
		/// are not unique: the follow-up appointment, document edit and linked phone call entries
		/// all use 3010. With index initializer syntax, a repeated key silently replaces the
		/// earlier entry instead of throwing.
		/// </summary>
		public readonly IReadOnlyDictionary<string, Definition> Definitions = new Dictionary<string, Definition>
		{
			["smartdesign.base.menuitem_mark_offline"] = new Definition(1005, Strings.RadialMenuFavorize, "svg_radialmenu_radialmenu_mark_offline.svg", true),
			["smartdesign.base.menuitem_unmark_offline"] = new Definition(1006, Strings.RadialMenuUnfavorize, "svg_radialmenu_radialmenu_unmark_offline.svg", true),
			["smartdesign.base.menuitem_show_dossier_of_record"] = new Definition(1020, Strings.DossierCaption, "svg_radialmenu_show_dossier.svg", false),
			["smartdesign.base.menuitem_edit_record"] = new Definition(1030, Strings.RadialMenuEdit, "svg_radialmenu_edit.svg"),
			["smartdesign.address.menuitem_call"] = new Definition(2010, Strings.RadialMenuPhoneCall, "svg_radialmenu_phone.svg"),
			["smartdesign.address.menuitem_email"] = new Definition(2020, Strings.RadialMenuMail, "svg_radialmenu_e_mail.svg"),
			["smartdesign.phonecall.menuitem_new_linked_phone_call"] = new Definition(3010, Strings.RadialMenuLinkPhoneCall, "svg_radialmenu_plan_phonecall.svg"),
			["smartdesign.appointment.linkToNewAppointment"] = new Definition(3020, Strings.RadialMenuAppointment, "svg_radialmenu_appointment.svg"),
			["smartdesign.questionaire.menuitem_link_to_new_questionnaire"] = new Definition(3060, Strings.RadialMenuSurvey, "svg_radialmenu_questionnaire.svg"),
			["smartdesign.opportunity.menuitem_new_linked_opportunity"] = new Definition(3040, Strings.RadialMenuOpportunity, "svg_radialmenu_opportunity.svg"),
			["smartdesign.todo.menuitem_create_and_link_todo"] = new Definition(3050, Strings.RadialMenuTodo, "svg_radialmenu_task.svg"),
			["smartdesign.appointment.menuitem_follow_up_appointment"] = new Definition(3010, Strings.RadialMenuFollowupAppointment, "svg_radialmenu_appointment.svg"),
			["smartdesign.document.menuitem_new_linked_memo_document"] = new Definition(3090, Strings.RadialMenuMemo, "svg_radialmenu_radialmenu_shortnote.svg", true),
			["smartdesign.document.menuitem_document_edit"] = new Definition(3010, Strings.RadialMenuDocumentEdit, "svg_radialmenu_document_edit.svg"),
			["smartdesign.document.menuitem_document_view"] = new Definition(4010, Strings.RadialMenuDocumentView, "svg_radialmenu_document.svg"),
			["smartdesign.time.menuitem_new_linked_timerecord"] = new Definition(3030, Strings.RadialMenuTimeRecord, "svg_radialmenu_time_recording.svg"),
			["smartdesign.calendar.menuitem_open_calendar"] = new Definition(4030, Strings.RadialMenuTeamCalendar, "svg_radialmenu_team_calendar.svg")
		};

		/// <summary>
		/// Immutable display data for one menu item, set once through the constructor and exposed
		/// as get-only properties.
		/// </summary>
		public sealed class Definition
		{
			/// <summary>
			/// createIfMissing defaults to false. In Definitions, only the mark offline, unmark
			/// offline and new linked memo entries pass true, and the show dossier entry passes
			/// false explicitly.
			/// </summary>
			public Definition(int rank, string label, string icon, bool createIfMissing = false)
			{
				Rank = rank;
				Label = label;
				Icon = icon;
				CreateIfMissing = createIfMissing;
			}

			/// <summary>
			/// The values in Definitions are grouped by thousands: 1005 and 1006 for the offline
			/// entries, 2010 and 2020 for call and email, 3xxx for the linking entries, and 4010
			/// and 4030 for document view and team calendar.
			/// </summary>
			public int Rank { get; }

			public string Label { get; }

			/// <summary>
			/// Entries can share an icon file: linkToNewAppointment and the follow-up appointment
			/// entry both use svg_radialmenu_appointment.svg.
			/// </summary>
			public string Icon { get; }

			public bool CreateIfMissing { get; }
		}

		/// <summary>
		/// One entry in an object type's menu list. Its Id points to a Definition.
		/// </summary>
		public sealed class Item
		{
			/// <summary>
			/// objectTypeNameToCreateLinked stays null for items that create nothing linked, such
			/// as call, email and the base items.
			/// </summary>
			public Item(string inAppId, string id, ObjectTypeName objectTypeNameToCreateLinked = null)
			{
				InAppId = inAppId;
				Id = id;
				ObjectTypeNameToCreateLinked = objectTypeNameToCreateLinked;
			}

			/// <summary>
			/// In every list here, InAppId is the Id up to its last dot; for example,
			/// smartdesign.address for smartdesign.address.menuitem_call.
			/// </summary>
			public string InAppId { get; }

			public string Id { get; }

			/// <summary>
			/// Defined which linked record should be created when the action is triggered, if any.
			/// </summary>
			public ObjectTypeName ObjectTypeNameToCreateLinked { get; }
		}

		/// <summary>
		/// A struct used only to hold static members; it has no instance state.
		/// </summary>
		public struct CoreDataObject
		{
			/// <summary>
			/// Lookup order: a null or empty name gives an empty sequence, a known name gives its
			/// own list, and any other name gives DefaultItems. Report is a known key with an empty
			/// array, so it yields no items at all, while a type missing from Items yields the five
			/// default items.
			/// </summary>
			public static IEnumerable<Item> GetItemsForObjectTypeName(ObjectTypeName objectTypeName)
			{
				if (string.IsNullOrEmpty((string)objectTypeName))
				{
					return Enumerable.Empty<Item>();
				}

				// Returns the stored collection itself, not a copy, so every call for the same
				// type gets the same instance.
				return Items.TryGetValue((string)objectTypeName, out var items) ? items : DefaultItems;
			}

			/// <summary>
			/// Fallback for types not listed in Items: the four base items plus the new linked memo
			/// entry. None of them names a linked type to create.
			/// </summary>
			private static readonly IReadOnlyCollection<Item> DefaultItems = new[]
			{
				new Item("smartdesign.base", "smartdesign.base.menuitem_mark_offline"),
				new Item("smartdesign.base", "smartdesign.base.menuitem_unmark_offline"),
				new Item("smartdesign.base", "smartdesign.base.menuitem_show_dossier_of_record"),
				new Item("smartdesign.base", "smartdesign.base.menuitem_edit_record"),
				new Item("smartdesign.document", "smartdesign.document.menuitem_new_linked_memo_document"),
			};

			/// <summary>
			/// Keyed by the string form of each ObjectTypeNames value, the same conversion
			/// GetItemsForObjectTypeName applies to its argument. Every non-empty list starts with
			/// the same four base items in the same order. Report alone maps to an empty array. As
			/// in Definitions, a repeated key would silently overwrite the earlier list.
			/// </summary>
			private static readonly IReadOnlyDictionary<string, IReadOnlyCollection<Item>> Items = new Dictionary<string, IReadOnlyCollection<Item>>
			{
				[(string)ObjectTypeNames.Address] = new[]
				{
					new Item("smartdesign.base", "smartdesign.base.menuitem_mark_offline"),
					new Item("smartdesign.base", "smartdesign.base.menuitem_unmark_offline"),
					new Item("smartdesign.base", "smartdesign.base.menuitem_show_dossier_of_record"),
					new Item("smartdesign.base", "smartdesign.base.menuitem_edit_record"),
					new Item("smartdesign.address", "smartdesign.address.menuitem_call"),
					new Item("smartdesign.address", "smartdesign.address.menuitem_email"),
					new Item("smartdesign.phonecall", "smartdesign.phonecall.menuitem_new_linked_phone_call", ObjectTypeNames.PhoneCall),
					new Item("smartdesign.appointment", "smartdesign.appointment.linkToNewAppointment", ObjectTypeNames.Appointment),
					new Item("smartdesign.questionaire", "smartdesign.questionaire.menuitem_link_to_new_questionnaire"),
					new Item("smartdesign.opportunity", "smartdesign.opportunity.menuitem_new_linked_opportunity", ObjectTypeNames.Opportunity)
				},
				[(string)ObjectTypeNames.Appointment] = new[]
				{
					new Item("smartdesign.base", "smartdesign.base.menuitem_mark_offline"),
					new Item("smartdesign.base", "smartdesign.base.menuitem_unmark_offline"),
					new Item("smartdesign.base", "smartdesign.base.menuitem_show_dossier_of_record"),
					new Item("smartdesign.base", "smartdesign.base.menuitem_edit_record"),
					new Item("smartdesign.appointment", "smartdesign.appointment.menuitem_follow_up_appointment", ObjectTypeNames.Appointment),
					new Item("smartdesign.time", "smartdesign.time.menuitem_new_linked_timerecord", ObjectTypeNames.TimeRecord),
					new Item("smartdesign.questionaire", "smartdesign.questionaire.menuitem_link_to_new_questionnaire"),
					new Item("smartdesign.document", "smartdesign.document.menuitem_new_linked_memo_document"),
					new Item("smartdesign.calendar", "smartdesign.calendar.menuitem_open_calendar")
				},
				[(string)ObjectTypeNames.Document] = new[]
				{
					new Item("smartdesign.base", "smartdesign.base.menuitem_mark_offline"),
					new Item("smartdesign.base", "smartdesign.base.menuitem_unmark_offline"),
					new Item("smartdesign.base", "smartdesign.base.menuitem_show_dossier_of_record"),
					new Item("smartdesign.base", "smartdesign.base.menuitem_edit_record"),
					new Item("smartdesign.document", "smartdesign.document.menuitem_document_edit"),
					new Item("smartdesign.document", "smartdesign.document.menuitem_document_view"),
				},
				[(string)ObjectTypeNames.EMail] = new[]
				{
					new Item("smartdesign.base", "smartdesign.base.menuitem_mark_offline"),
					new Item("smartdesign.base", "smartdesign.base.menuitem_unmark_offline"),
					new Item("smartdesign.base", "smartdesign.base.menuitem_show_dossier_of_record"),
					new Item("smartdesign.base", "smartdesign.base.menuitem_edit_record"),
					new Item("smartdesign.time", "smartdesign.time.menuitem_new_linked_timerecord", ObjectTypeNames.TimeRecord),
					new Item("smartdesign.document", "smartdesign.document.menuitem_new_linked_memo_document")
				},
				[(string)ObjectTypeNames.Opportunity] = new[]
				{
					new Item("smartdesign.base", "smartdesign.base.menuitem_mark_offline"),
					new Item("smartdesign.base", "smartdesign.base.menuitem_unmark_offline"),
					new Item("smartdesign.base", "smartdesign.base.menuitem_show_dossier_of_record"),
					new Item("smartdesign.base", "smartdesign.base.menuitem_edit_record"),
					new Item("smartdesign.appointment", "smartdesign.appointment.linkToNewAppointment", ObjectTypeNames.Appointment),
					new Item("smartdesign.todo", "smartdesign.todo.menuitem_create_and_link_todo", ObjectTypeNames.Todo),
					new Item("smartdesign.document", "smartdesign.document.menuitem_new_linked_memo_document")
				},
				[(string)ObjectTypeNames.PhoneCall] = new[]
				{
					new Item("smartdesign.base", "smartdesign.base.menuitem_mark_offline"),
					new Item("smartdesign.base", "smartdesign.base.menuitem_unmark_offline"),
					new Item("smartdesign.base", "smartdesign.base.menuitem_show_dossier_of_record"),
					new Item("smartdesign.base", "smartdesign.base.menuitem_edit_record"),
					new Item("smartdesign.todo", "smartdesign.todo.menuitem_create_and_link_todo", ObjectTypeNames.Todo),
					new Item("smartdesign.questionaire", "smartdesign.questionaire.menuitem_link_to_new_questionnaire")
				},
				[(string)ObjectTypeNames.Project] = new[]
				{
					new Item("smartdesign.base", "smartdesign.base.menuitem_mark_offline"),
					new Item("smartdesign.base", "smartdesign.base.menuitem_unmark_offline"),
					new Item("smartdesign.base", "smartdesign.base.menuitem_show_dossier_of_record"),
					new Item("smartdesign.base", "smartdesign.base.menuitem_edit_record"),
					new Item("smartdesign.todo", "smartdesign.todo.menuitem_create_and_link_todo", ObjectTypeNames.Todo),
					new Item("smartdesign.time", "smartdesign.time.menuitem_new_linked_timerecord", ObjectTypeNames.TimeRecord),
					new Item("smartdesign.questionaire", "smartdesign.questionaire.menuitem_link_to_new_questionnaire")
				},
				[(string)ObjectTypeNames.Questionnaire] = new[]
				{
					new Item("smartdesign.base", "smartdesign.base.menuitem_mark_offline"),
					new Item("smartdesign.base", "smartdesign.base.menuitem_unmark_offline"),
					new Item("smartdesign.base", "smartdesign.base.menuitem_show_dossier_of_record"),
					new Item("smartdesign.base", "smartdesign.base.menuitem_edit_record")
				},
				[(string)ObjectTypeNames.Report] = new Item[0],
				[(string)ObjectTypeNames.Task] = new[]
				{
					new Item("smartdesign.base", "smartdesign.base.menuitem_mark_offline"),
					new Item("smartdesign.base", "smartdesign.base.menuitem_unmark_offline"),
					new Item("smartdesign.base", "smartdesign.base.menuitem_show_dossier_of_record"),
					new Item("smartdesign.base", "smartdesign.base.menuitem_edit_record"),
					new Item("smartdesign.time", "smartdesign.time.menuitem_new_linked_timerecord", ObjectTypeNames.TimeRecord),
					new Item("smartdesign.todo", "smartdesign.todo.menuitem_create_and_link_todo", ObjectTypeNames.Todo),
					new Item("smartdesign.questionaire", "smartdesign.questionaire.menuitem_link_to_new_questionnaire")
				},
				[(string)ObjectTypeNames.Todo] = new[]
				{
					new Item("smartdesign.base", "smartdesign.base.menuitem_mark_offline"),
					new Item("smartdesign.base", "smartdesign.base.menuitem_unmark_offline"),
					new Item("smartdesign.base", "smartdesign.base.menuitem_show_dossier_of_record"),
					new Item("smartdesign.base", "smartdesign.base.menuitem_edit_record"),
					new Item("smartdesign.appointment", "smartdesign.appointment.linkToNewAppointment", ObjectTypeNames.Appointment),
					new Item("smartdesign.document", "smartdesign.document.menuitem_new_linked_memo_document")
				}
			};
		}

		/// <summary>
		/// Another holder of static members only. Its list does not depend on an object type and is
		/// returned as it is.
		/// </summary>
		public struct CoreViewObject
		{
			/// <summary>
			/// Only the mark and unmark offline items, and both have CreateIfMissing set to true in
			/// Definitions.
			/// </summary>
			public static readonly IReadOnlyCollection<Item> Items = new[]
			{
				new Item("smartdesign.base", "smartdesign.base.menuitem_mark_offline"),
				new Item("smartdesign.base", "smartdesign.base.menuitem_unmark_offline")
			};
		}
	}
}
