/*
 * Adds a list form to each of two Watch apps, the important appointments app and the interesting
 * contacts app, once app definitions load. Each app is fetched from the Watch app repository and
 * left alone when it is absent. Otherwise, AddNavigations adds an external transition from the
 * app's ShowList intent to its List form and makes that intent the initial one. AddForm then
 * stores a read-only form built by CreateSuggestedRecordsFormDefinition, whose single state shows
 * an embedded list fed by a suggested-records context entry for the given object type.
 */
using System.Collections.Generic;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Context;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.DSL.Model.Navigation;
using DorvaLin.Core.DSL.Model.State;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Layout;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Definition;
using DorvaLin.Core.Framework.Definition.Modifier;
using DorvaLin.Core.Watch;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Definition.Modifier
{
	/// <summary>
	/// Adds forms for the Watch apps.
	/// </summary>
	[DefinitionModifier]
	public class WatchPicassoAppFormDefinitionModifier : DefinitionModifierBase
	{
		private readonly IWatchInAppDefinitionRepository _watchInAppDefinitionRepository;

		/// <summary>
		/// The ids are derived from the app id by suffix: for app id A, the intent is A.ShowList
		/// and the form is A.List, so the transition target and the form key always match.
		/// </summary>
		private static string AppointmentsAppId => DefaultWatchDefinitionIds.Apps.ImportantAppointments;

		private static string AppointmentsIntentId => AppointmentsAppId + ".ShowList";

		private static string AppointmentsFormId => AppointmentsAppId + ".List";

		private static string ContactsAppId => DefaultWatchDefinitionIds.Apps.InterestingContacts;

		private static string ContactsIntentId => ContactsAppId + ".ShowList";

		private static string ContactsFormId => ContactsAppId + ".List";

		public WatchPicassoAppFormDefinitionModifier(IWatchInAppDefinitionRepository watchInAppDefinitionRepository)
		{
			_watchInAppDefinitionRepository = watchInAppDefinitionRepository;
		}

		public override void OnAppDefinitionsLoaded(ICraftyAppDefinitions craftyAppDefinitions)
		{
			AddImportantAppointmentsDefinitions();
			AddInterestingContactsDefinition();
		}

		private void AddImportantAppointmentsDefinitions()
		{
			InAppDefinition appointmentsAppDefinition = _watchInAppDefinitionRepository[AppointmentsAppId];
			if (appointmentsAppDefinition == null) return;

			// Appointment list entries are summarized by keyword and default description; the
			// contacts app passes no summary, so it stays null.
			var appointmentsSummaryDefinition = new SummaryDefinition(FieldNames.Keyword, FieldNames.DefaultDescription);
			AddNavigations(appointmentsAppDefinition, AppointmentsIntentId, AppointmentsFormId);
			AddForm(appointmentsAppDefinition, AppointmentsAppId, AppointmentsFormId, ObjectTypeNames.Appointment, appointmentsSummaryDefinition);
		}

		private void AddInterestingContactsDefinition()
		{
			InAppDefinition contactsAppDefinition = _watchInAppDefinitionRepository[ContactsAppId];
			if (contactsAppDefinition == null) return;

			AddNavigations(contactsAppDefinition, ContactsIntentId, ContactsFormId);
			AddForm(contactsAppDefinition, ContactsAppId, ContactsFormId, ObjectTypeNames.Address);
		}

		private void AddNavigations(InAppDefinition appDefinition, string intentId, string formId)
		{
			// Existing transitions are kept. Each call appends one more transition and overwrites
			// InitialIntent, so the app opens on the list intent.
			if (appDefinition.ExternalTransitions == null)
			{
				appDefinition.ExternalTransitions = new List<TransitionDefinition>();
			}

			appDefinition.ExternalTransitions.Add(new TransitionDefinition(intentId, formId));
			appDefinition.InitialIntent = new IntentProperty(intentId);
		}

		private void AddForm(InAppDefinition appDefinition, string appId, string formId, string module, SummaryDefinition summaryDefinition = null)
		{
			if (appDefinition.Forms == null)
			{
				appDefinition.Forms = new Dictionary<string, FormDefinition>();
			}

			// The indexer replaces any form already stored under the same id.
			appDefinition.Forms[formId] = CreateSuggestedRecordsFormDefinition(appId, formId, module, summaryDefinition);
		}

		private FormDefinition CreateSuggestedRecordsFormDefinition(string appId, string formId, string module, SummaryDefinition summaryDefinition)
		{
			var context = new ContextDefinition();
			var massDataContextItemDefinition = new SuggestedRecordsMassDataContextItemDefinition
			{
				Module = module,
				Summary = summaryDefinition
			};
			// The entry name is "suggested" followed by the module. The list's DataSource refers
			// to the entry by this same name, so the two must stay in step.
			var contextEntryDefinition = new ContextEntryDefinition($"suggested{module}", massDataContextItemDefinition);
			context.Add(contextEntryDefinition);

			var mainStateDefinition = new StateDefinition
			{
				Mode = FormState.Read,
				Content = new VerticalLayoutDefinition
				{
					Children = new List<IBaseWidgetDefinition>
					{
						new EmbeddedListDefinition
						{
							// EntryAction sets the Watch OpenRecordIntent as the action raised for
							// a list entry.
							DataSource = new MassDataContextItemProperty(contextEntryDefinition.Name),
							EntryAction = new IntentProperty(DefaultWatchDefinitionIds.Intents.OpenRecordIntent),
							EmptyListMessage = new TranslationProperty(Strings.NoDataRecordsAvailableMessage),
							// Force empty list view, so it doesn't collapse
							HideWhenEmpty = false
						}
					}
				}
			};

			var formDefinition = new FormDefinition(formId, appId)
			{
				Context = context,
				States = new Dictionary<FormState, StateDefinition>
				{
					{ FormState.Read, mainStateDefinition }
				}
			};

			return formDefinition;
		}
	}
}
