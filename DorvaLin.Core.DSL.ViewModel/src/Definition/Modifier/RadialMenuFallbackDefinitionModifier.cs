/*
 * Gives a fallback set of radial menu items to each object type that has no context menu items of
 * its own, once object types load. For each type, the command ids are the common ids followed by
 * the type's own extra ids, or by a default extra id when the type has no entry. An id becomes a
 * ContextMenuItemDefinition only if a command definition exists for it and it has a rank. Missing
 * command definitions are built from a small fallback table and added to the app's command
 * dictionary. All tables live in RadialMenuFallbackData, which is reached through a
 * SessionAwareLazy.
 */
using System.Collections.Generic;
using System.Linq;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.Framework.Definition;
using DorvaLin.Core.Framework.Definition.Modifier;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Definition.Modifier
{
	[DefinitionModifier]
	public class RadialMenuFallbackDefinitionModifier : DefinitionModifierBase
	{
		private readonly SessionAwareLazy<RadialMenuFallbackData> _fallbackData;

		public RadialMenuFallbackDefinitionModifier(ISessionAwareCacheManager sessionAwareCacheManager)
		{
			// The factory builds a new RadialMenuFallbackData whenever the lazy wrapper asks for a
			// value; how long a value is reused is up to SessionAwareLazy and the cache manager.
			_fallbackData = new SessionAwareLazy<RadialMenuFallbackData>(sessionAwareCacheManager, () => new RadialMenuFallbackData());
		}

		public override void OnObjectTypesLoaded(ICraftyAppDefinitions craftyAppDefinitions, ICraftyObjectTypeDefinitions craftyObjectTypeDefinitions)
		{
			base.OnObjectTypesLoaded(craftyAppDefinitions, craftyObjectTypeDefinitions);

			foreach (ObjectTypeDefinition objectTypeDefinition in craftyObjectTypeDefinitions.ObjectTypeDefinitions.Values)
			{
				// A type whose ContextMenuItems is already set, even to an empty list, keeps it;
				// only null triggers the fallback.
				if (objectTypeDefinition.ContextMenuItems != null) continue;

				SetupFallbackContextMenuItems(objectTypeDefinition, craftyAppDefinitions.Commands);
			}
		}

		private void SetupFallbackContextMenuItems(ObjectTypeDefinition objectTypeDefinition, IDictionary<string, CommandDefinition> appDefinitionsCommands)
		{
			RadialMenuFallbackData data = _fallbackData.Value;

			ObjectTypeName objectTypeName = objectTypeDefinition.ObjectType.Name;
			if (data.EmptyTypes.Contains(objectTypeName))
			{
				// Types in EmptyTypes get an empty, non-null array, so the null check in
				// OnObjectTypesLoaded skips them from then on.
				objectTypeDefinition.ContextMenuItems = System.Array.Empty<ContextMenuItemDefinition>();
				return;
			}

			// Document has its own entry, so it gets the four common ids plus document edit and
			// document view. A type with no entry gets the common ids plus the memo document id.
			// Questionnaire maps to an empty array, so it gets only the common ids.
			string[] additionalCommandIds = data.AdditionalCommandIdsForTypes.TryGetValue(objectTypeName, out string[] typeCommandIds) ? typeCommandIds : data.DefaultAdditionalCommandIds;
			IEnumerable<string> commandIds = data.CommonCommandIds.Concat(additionalCommandIds);

			var contextMenuItemDefinitions = new List<ContextMenuItemDefinition>();
			foreach (string commandId in commandIds)
			{
				// Both conditions must hold, so an id with no command definition (not even a
				// fallback one) or with no rank is dropped without notice. GetCommandDefinition
				// runs first and may add a definition to the app commands as a side effect.
				if (GetCommandDefinition(appDefinitionsCommands, commandId) != null
				    && _fallbackData.Value.Ranks.TryGetValue(commandId, out int rank))
				{
					contextMenuItemDefinitions.Add(new ContextMenuItemDefinition(commandId, rank));
				}
			}
			// Items keep the order of the command ids and are not sorted by rank; each item
			// carries its rank value with it.
			objectTypeDefinition.ContextMenuItems = contextMenuItemDefinitions;
		}

		private CommandDefinition GetCommandDefinition(IDictionary<string, CommandDefinition> commandDefinitions, string commandId)
		{
			if (commandDefinitions.TryGetValue(commandId, out CommandDefinition commandDefinition))
			{
				return commandDefinition;
			}

			// Only ids listed in the CommandDefinitions table can be built here; any other unknown
			// id yields null.
			if (!_fallbackData.Value.CommandDefinitions.TryGetValue(commandId, out ContextMenuFallbackCommandDefinition fallbackCommandDefinition))
			{
				return null;
			}

			commandId.ExtractNamespaceAndId(out string appNamespace, out string _);
			// The new CommandDefinition needs the app namespace taken from the id, so an id that
			// yields no namespace is not built.
			if (string.IsNullOrEmpty(appNamespace))
			{
				return null;
			}

			commandDefinition = new CommandDefinition(appNamespace, commandId)
			{
				Label = fallbackCommandDefinition.Label,
				Icon = fallbackCommandDefinition.Icon
			};

			// Storing the new definition in the app command dictionary lets later object types
			// find it directly instead of building it again.
			commandDefinitions[commandId] = commandDefinition;
			return commandDefinition;
		}

		private class RadialMenuFallbackData
		{
			public readonly ISet<ObjectTypeName> EmptyTypes = new HashSet<ObjectTypeName>
			{
				ObjectTypeNames.Report
			};

			public readonly string[] CommonCommandIds = new[]
			{
				"smartdesign.base.menuitem_mark_offline",
				"smartdesign.base.menuitem_unmark_offline",
				"smartdesign.base.menuitem_show_dossier_of_record",
				"smartdesign.base.menuitem_edit_record",
			};

			public readonly string[] DefaultAdditionalCommandIds = new[]
			{
				"smartdesign.document.menuitem_new_linked_memo_document"
			};

			public readonly Dictionary<ObjectTypeName, string[]> AdditionalCommandIdsForTypes = new Dictionary<ObjectTypeName, string[]>
			{
				{ObjectTypeNames.Address, new[] {"smartdesign.address.menuitem_call", "smartdesign.address.menuitem_email", "smartdesign.phonecall.menuitem_new_linked_phone_call", "smartdesign.appointment.linkToNewAppointment", "smartdesign.questionaire.menuitem_link_to_new_questionnaire", "smartdesign.opportunity.menuitem_new_linked_opportunity"}},
				{ObjectTypeNames.Appointment, new[] {"smartdesign.appointment.menuitem_follow_up_appointment", "smartdesign.time.menuitem_new_linked_timerecord", "smartdesign.questionaire.menuitem_link_to_new_questionnaire", "smartdesign.document.menuitem_new_linked_memo_document", "smartdesign.calendar.menuitem_open_calendar"}},
				{ObjectTypeNames.Document, new[] {"smartdesign.document.menuitem_document_edit", "smartdesign.document.menuitem_document_view"}},
				{ObjectTypeNames.EMail, new[] {"smartdesign.time.menuitem_new_linked_timerecord", "smartdesign.document.menuitem_new_linked_memo_document"}},
				{ObjectTypeNames.Opportunity, new[] {"smartdesign.appointment.linkToNewAppointment", "smartdesign.todo.menuitem_create_and_link_todo", "smartdesign.document.menuitem_new_linked_memo_document"}},
				{ObjectTypeNames.PhoneCall, new[] {"smartdesign.todo.menuitem_create_and_link_todo", "smartdesign.questionaire.menuitem_link_to_new_questionnaire"}},
				{ObjectTypeNames.Project, new[] {"smartdesign.todo.menuitem_create_and_link_todo", "smartdesign.time.menuitem_new_linked_timerecord", "smartdesign.questionaire.menuitem_link_to_new_questionnaire"}},
				{ObjectTypeNames.Questionnaire, System.Array.Empty<string>()},
				{ObjectTypeNames.Task, new[] {"smartdesign.time.menuitem_new_linked_timerecord", "smartdesign.todo.menuitem_create_and_link_todo", "smartdesign.questionaire.menuitem_link_to_new_questionnaire"}},
				{ObjectTypeNames.Todo, new[] {"smartdesign.appointment.linkToNewAppointment", "smartdesign.document.menuitem_new_linked_memo_document"}}
			};

			/// <summary>
			/// Several commands share a rank; for example, 3010 is used by new linked phone call,
			/// follow up appointment and document edit. Ids that are missing here never appear in a
			/// fallback menu.
			/// </summary>
			public readonly Dictionary<string, int> Ranks = new Dictionary<string, int>
			{
				// Common
				{"smartdesign.base.menuitem_mark_offline", 1005},
				{"smartdesign.base.menuitem_unmark_offline", 1006},
				{"smartdesign.base.menuitem_show_dossier_of_record", 1020},
				{"smartdesign.base.menuitem_edit_record", 1030},

				{"smartdesign.address.menuitem_call", 2010},
				{"smartdesign.address.menuitem_email", 2020},

				{"smartdesign.phonecall.menuitem_new_linked_phone_call", 3010},
				{"smartdesign.appointment.linkToNewAppointment", 3020},
				{"smartdesign.questionaire.menuitem_link_to_new_questionnaire", 3060},
				{"smartdesign.opportunity.menuitem_new_linked_opportunity", 3040},
				{"smartdesign.todo.menuitem_create_and_link_todo", 3050},
				{"smartdesign.appointment.menuitem_follow_up_appointment", 3010},
				{"smartdesign.document.menuitem_new_linked_memo_document", 3090},
				{"smartdesign.document.menuitem_document_edit", 3010},
				{"smartdesign.document.menuitem_document_view", 4010},
				{"smartdesign.time.menuitem_new_linked_timerecord", 3030},
				{"smartdesign.calendar.menuitem_open_calendar", 4030},
			};

			/// <summary>
			/// Only these two ids can be created when the app does not define them. Each entry
			/// supplies the label string and icon name used for the built CommandDefinition.
			/// </summary>
			public readonly Dictionary<string, ContextMenuFallbackCommandDefinition> CommandDefinitions = new Dictionary<string, ContextMenuFallbackCommandDefinition>
			{
				{
					"smartdesign.base.menuitem_mark_offline", new ContextMenuFallbackCommandDefinition("smartdesign.base", Strings.RadialMenuToggleOffline, "mark_offline.radialmenu")
				},
				{
					"smartdesign.document.menuitem_new_linked_memo_document", new ContextMenuFallbackCommandDefinition("smartdesign.document", Strings.RadialMenuMemo, "radialmenu_shortnote.radialmenu")
				}
			};
		}
	}
}
