using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Widget.Header;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.DSL.ViewModel.Widget.Search.SearchField;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;

namespace DorvaLin.Core.DSL.ViewModel.Form.Modifier
{
	[FormModifier]
	public class OverlayFormApplyButtonFormModifier : FormModifier
	{
		private static readonly string[] SearchFormIdSubstrings = {"LinkSearch", "LinkFieldSearch", "CompanySearch", "RecordSelection"};
		private const string COMMANDID_APPLY_LINK = "smartdesign.base.apply_link";

		#region Overrides of FormModifier

		/// <inheritdoc />
		public override void OnAfterFormCreated(IFormViewModel formViewModel)
		{
			// Runs for go-to intents or in-screen popups, and then only for forms recognised as
			// search forms.
			if ((formViewModel.SourceIntent?.Type != IntentType.GoTo && formViewModel.PopupStyle != PopupStyle.InScreen)
			    || !IsSearchForm(formViewModel))
			{
				return;
			}

			// The removed header command id is reused as the list entry action; if none was
			// removed, the apply-link command is used.
			string removedApplyAction = null;
			switch (formViewModel.Header)
			{
				case DefaultHeaderViewModel defaultHeader:
					removedApplyAction = RemoveApplyAction(defaultHeader);
					break;
				case FormHeaderViewModel formHeader:
					removedApplyAction = RemoveApplyButton(formHeader);
					break;
			}

			SetEntryActionsForLists(formViewModel, removedApplyAction ?? COMMANDID_APPLY_LINK);
		}

		/// <summary>
		///     Determines if the current form is a search form based on known external and internal names
		/// </summary>
		/// <param name="formViewModel"></param>
		/// <returns></returns>
		private bool IsSearchForm(IFormViewModel formViewModel)
		{
			var formId = formViewModel?.Definition?.Id;

			if (string.IsNullOrEmpty(formId))
			{
				return false;
			}

			//Check if Id contains anything of the substrings
			foreach (var substring in SearchFormIdSubstrings)
			{
				// Substring match is ordinal and case-sensitive; any of the listed id parts makes
				// the form a search form.
				if (formId.Contains(substring))
				{
					return true;
				}
			}

			//Some list forms (e.g. contact) don't have real internal/external names so we have to check the child structure
			//For now we assume that a form with at least one SearchField and one List without an entry action is a search form
			if (formViewModel.RootWidget is IContainerViewModel containerViewModel
			    && containerViewModel.Children.Any(child => child is SearchFieldViewModel))
			{
				return containerViewModel.Children.Any(child
					=> child is MassDataListViewModel list && IsListWithNoEntryAction(list));
			}

			return false;
		}

		/// <summary>
		///     Determines if a <see cref="MassDataListViewModel" /> is a list without a normal SmartSales entry action ("None").
		/// </summary>
		/// <param name="massDataListViewModel"></param>
		/// <returns></returns>
		private bool IsListWithNoEntryAction(MassDataListViewModel massDataListViewModel)
		{
			// A list counts as having no entry action when it has none at all or its intent id is
			// the "None" intent.
			if (massDataListViewModel.EntryAction != null)
			{
				return string.Equals((massDataListViewModel.EntryAction as IntentProperty)?.Id, "smartdesign.base.None");
			}

			return true;
		}

		/// <summary>
		///     Removes the internal Apply action from the <paramref name="defaultHeaderViewModel" />
		/// </summary>
		/// <param name="defaultHeaderViewModel"></param>
		/// <returns></returns>
		private string RemoveApplyAction(DefaultHeaderViewModel defaultHeaderViewModel)
		{
			// Only the first matching apply command in the default actions is removed; the array
			// is rebuilt without that instance.
			var applyAction = defaultHeaderViewModel.ActionToolbar?.DefaultActions
				.FirstOrDefault(action => action is CommandProperty command
				                          && (string.Equals(command.Id, COMMANDID_APPLY_LINK) || string.Equals(command.Id, "dorvalin.internal.Apply")));

			if (applyAction != null)
			{
				defaultHeaderViewModel.ActionToolbar.DefaultActions = defaultHeaderViewModel.ActionToolbar.DefaultActions
					.Where(action => action != applyAction).ToArray();
			}

			return (applyAction as CommandProperty)?.Id;
		}

		/// <summary>
		///     Removes button from the <paramref name="formHeaderViewModel" />
		/// </summary>
		/// <param name="formHeaderViewModel"></param>
		/// <returns></returns>
		private string RemoveApplyButton(FormHeaderViewModel formHeaderViewModel)
		{
			string applyId = null;

			// Every matching apply button is removed; if several match, the id of the last one
			// seen is returned.
			formHeaderViewModel.RemoveMatchingWidget(
				widget =>
				{
					if (!(widget is ToolbarCommandButtonViewModel commandButton))
					{
						return false;
					}

					if (string.Equals(commandButton.CommandId, COMMANDID_APPLY_LINK)
					    || string.Equals(commandButton.CommandId, "dorvalin.internal.Apply"))
					{
						applyId = commandButton.CommandId;
						return true;
					}

					return false;
				});

			return applyId;
		}

		/// <summary>
		///     Sets entry actions for lists without any.
		/// </summary>
		/// <param name="formViewModel"></param>
		/// <param name="applyId"></param>
		private void SetEntryActionsForLists(IFormViewModel formViewModel, string applyId)
		{
			// One command instance is shared by all lists that receive it.
			var entryCommand = new CommandProperty(applyId);

			SetEntryActionForList<ListViewModel>(formViewModel, entryCommand);
			SetEntryActionForList<EmbeddedListViewModel>(formViewModel, entryCommand);
		}

		/// <summary>
		///     Sets the <paramref name="entryAction" /> for lists without any.
		/// </summary>
		/// <param name="formViewModel"></param>
		/// <param name="entryAction"></param>
		private void SetEntryActionForList<TViewModelType>(IFormViewModel formViewModel, ActionProperty entryAction)
			where TViewModelType : MassDataListViewModel
		{
			// Lists that already have a real entry action keep it; only empty or "None" entry
			// actions are replaced.
			var lists = formViewModel.FindAllWidgetsByType<TViewModelType>().Where(IsListWithNoEntryAction);

			foreach (var list in lists)
			{
				list.EntryAction = entryAction;
			}
		}

		#endregion
	}
}
