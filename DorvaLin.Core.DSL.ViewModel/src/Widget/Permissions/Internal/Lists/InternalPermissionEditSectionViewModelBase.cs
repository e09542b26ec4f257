/*
 * Abstract base for a widget section that lists the direct permission entries a subclass claims,
 * lets the user change which owners hold them through a selector dialog, and runs a delayed
 * conflict check. Initialize builds item view models from the matching entries, subscribes to
 * direct-permission changes and registers a visibility condition. ApplyContext then sets up the
 * conflict check, which also listens to the start and end date fields. Rebuilding items or
 * changing either date field schedules the check through a delayed executor. Applying the dialog
 * turns the selection into removals and additions inside one batch change. OnUnload detaches from
 * the fields and the permission handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Util;
using JetBrains.Annotations;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.ConflictChecking;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Internal.Items;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Selector;
using DorvaLin.Core.Framework;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Handler.Permission.Direct;
using DorvaLin.Core.Framework.Data.Permission.Entry;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Form.Custom;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Layout.Popup.Custom;
using DorvaLin.Core.Framework.Widget;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Internal.Lists
{
	public abstract class InternalPermissionEditSectionViewModelBase:
		WidgetViewModel,
		IInternalPermissionEditSectionViewModel
	{
		/// <summary>
		/// Delay in milliseconds handed to the delayed executor that runs CheckConflictsAsync.
		/// </summary>
		private const int DELAY_CONFLICT_CHECK_MSECS = 300;

		private readonly IInternalPermissionItemViewModelFactory _internalPermissionItemViewModelFactory;
		private readonly Func<PermissionSelectorViewModelBase> _selectorFactory;
		private readonly IPermissionConflictChecker _permissionConflictChecker;
		private readonly IDelayedExecutorFactory _delayedExecutorFactory;
		private readonly ICustomPopupFactory _customPopupFactory;
		private readonly ICoreDataObject _coreDataObject;

		/// <summary>
		/// Null until InitializeConflictCheck succeeds, and while null CheckConflictsDelayed does
		/// nothing, so the UpdateItems call during Initialize schedules no check.
		/// </summary>
		private IDelayedExecutor _conflictCheckExecutor;

		/// <summary>
		/// Created on the first successful registration; it records every field whose ValueChanged
		/// was subscribed so the handlers can be removed on unload.
		/// </summary>
		private List<ICoreField> _conflictCheckListeningFields;
		/// <summary>
		/// Starts empty so Items and IsVisible work before Initialize; it is replaced as a whole on
		/// each rebuild, never edited in place.
		/// </summary>
		private List<IInternalPermissionExpandableItemViewModel> _items = new List<IInternalPermissionExpandableItemViewModel>();

		/// <summary>
		/// Stays null until RegisterVisibilityCondition runs, which is why SetState and SetItems
		/// reevaluate it with a null check.
		/// </summary>
		private IConditionToken _visibilityToken;
		private bool _forceVisible;

		//DSL

		public abstract TranslationProperty Caption
		{
			get;
		}

		/// <summary>
		/// Caption shown on the button that opens the selector.
		/// </summary>
		public TranslationProperty ChangePermissionsButtonCaption { get; } = Strings.Add;

		protected InternalPermissionEditSectionViewModelBase(
			IInternalPermissionItemViewModelFactory internalPermissionItemViewModelFactory,
			Func<PermissionSelectorViewModelBase> selectorFactory,
			IPermissionConflictChecker permissionConflictChecker,
			IDelayedExecutorFactory delayedExecutorFactory,
			ICustomPopupFactory customPopupFactory,
			ICoreDataObject coreDataObject
			)
		{
			_internalPermissionItemViewModelFactory = internalPermissionItemViewModelFactory;
			_selectorFactory = selectorFactory;
			_permissionConflictChecker = permissionConflictChecker;
			_delayedExecutorFactory = delayedExecutorFactory;
			_customPopupFactory = customPopupFactory;
			_coreDataObject = coreDataObject;
		}

		public override void Initialize()
		{
			base.Initialize();

			// Items are built before the condition is registered, so the SetItems call here finds
			// no token to reevaluate.
			UpdateItems();
			_coreDataObject.Permissions.Direct.Changed += OnDirectPermissionsChanged;

			RegisterVisibilityCondition();
		}

		public override async Task ApplyContext(IContext context)
		{
			await base.ApplyContext(context);

			// Conflict checking is set up here rather than in Initialize; repeat calls return
			// early because the executor already exists.
			InitializeConflictCheck();
		}

		private bool IsVisible()
		{
			// Example: if the section is available, has no items and forceVisible is false, it is
			// hidden; forcing it or adding one item shows it.
			return IsSectionAvailable(_coreDataObject.Permissions.Direct) && (_items.Any() || _forceVisible);
		}

		private void RegisterVisibilityCondition()
		{
			_visibilityToken = VisibilityAggregator.AddConditionFunc(IsVisible);
		}

		//Public

		public void SetState(
			bool forceVisible,
			bool readOnly,
			bool disabled
			)
		{
			_forceVisible = forceVisible;
			Readonly = readOnly;
			Disabled = disabled;

			// The button visibility is computed from Readonly, so its change has to be announced
			// by hand.
			OnPropertyChanged(nameof(ChangePermissionsButtonVisible));

			// Reevaluated because forceVisible feeds IsVisible.
			_visibilityToken?.Reevaluate();
		}

		//IInternalPermissionEditSectionViewModel

		public IReadOnlyList<IInternalPermissionItemViewModel> Items => _items;

		/// <summary>
		/// Each read of the property returns a new command instance.
		/// </summary>
		public ICommand<IInternalPermissionItemViewModel> ItemSelected => new SimpleCommand<IInternalPermissionItemViewModel>(OnItemSelected);

		private void UpdateItems()
		{
			// The query is lazy and is materialized by the list constructor in SetItems; every
			// rebuild creates fresh item view models for all responsible entries.
			var items = from entry in _coreDataObject.Permissions.Direct.Entries
						where IsResponsibleForEntry(entry)
						select _internalPermissionItemViewModelFactory.CreateExpandableItem(entry, _coreDataObject, OwnerForm);
			SetItems(items);
			// Does nothing until the conflict-check executor exists.
			CheckConflictsDelayed();
		}

		private void SetItems(IEnumerable<IInternalPermissionExpandableItemViewModel> items)
		{
			_items = new List<IInternalPermissionExpandableItemViewModel>(items);
			OnPropertyChanged(nameof(Items));

			_visibilityToken?.Reevaluate();
		}

		private void OnItemSelected(IInternalPermissionItemViewModel itemViewModel)
		{
			// Only an item held by this section is tapped; an item from elsewhere gives null and
			// is ignored.
			var item = _items.FirstOrDefault(_ => _ == itemViewModel);

			item?.OnTapCommand.Execute(null);
		}

		private void OnDirectPermissionsChanged(
			ICoreDataObject coreDataObject,
			CoreDirectPermissionsChangedEventArgs eventArgs
			)
		{
			// Changes that touch none of this section's entries leave the list as it is.
			if (eventArgs.Entries.Any(IsResponsibleForEntry))
			{
				UpdateItems();
			}
		}

		private void InitializeConflictCheck()
		{
			// Returns early if the executor was already created or the checker refuses this data
			// object; in the second case no field listeners are added and no check ever runs.
			if (_conflictCheckExecutor != null || !_permissionConflictChecker.ConflictCheckingAllowed(_coreDataObject))
			{
				return;
			}
			
			RegisterToTimeIntervalFieldsForConflictCheck();

			_conflictCheckExecutor = _delayedExecutorFactory.CreateDelayedExecutor(CheckConflictsAsync, DELAY_CONFLICT_CHECK_MSECS);
			CheckConflictsDelayed();
		}

		private void RegisterToTimeIntervalFieldsForConflictCheck()
		{
			void RegisterToTimeIntervalFieldForConflictCheck(FieldName fieldName)
			{
				// A null field name is skipped without subscribing.
				if (fieldName == null)
				{
					return;
				}

				var conflictCheckField = _coreDataObject[fieldName];
				conflictCheckField.ValueChanged += OnTimeIntervalFieldValueChanged;

				if (_conflictCheckListeningFields == null)
				{
					_conflictCheckListeningFields = new List<ICoreField>();
				}

				_conflictCheckListeningFields.Add(conflictCheckField);
			}

			RegisterToTimeIntervalFieldForConflictCheck(FieldNames.StartDt);
			RegisterToTimeIntervalFieldForConflictCheck(FieldNames.EndDt);
		}

		private void UnregisterFromTimeIntervalFieldsForConflictCheck()
		{
			if (_conflictCheckListeningFields == null)
			{
				return;
			}

			foreach (var field in _conflictCheckListeningFields)
			{
				field.ValueChanged -= OnTimeIntervalFieldValueChanged;
			}
			// Cleared so a second call does not unsubscribe the same handlers again.
			_conflictCheckListeningFields.Clear();
		}

		private void OnTimeIntervalFieldValueChanged(
			object sender,
			[NotNull] ValueChangedEventArgs eventArgs
			)
		{
			CheckConflictsDelayed();
		}

		private void CheckConflictsDelayed()
		{
			// Scheduling is handed to the executor, so several triggers in a row go through the
			// same executor instead of each starting its own check.
			_conflictCheckExecutor?.ExecuteDelayed();
		}

		private async Task CheckConflictsAsync(System.Threading.CancellationToken cancellationToken)
		{
			// A delayed run can still fire after the section is unloaded; it then does nothing.
			if (IsUnloaded)
			{
				return;
			}

			// Checks the current Items; the progress tracker is null when no owner form is set.
			await _permissionConflictChecker.UpdateConflictsAsync(
					_coreDataObject,
					Items,
					OwnerForm?.ProgressTracker,
					cancellationToken
					);
		}

		public string ChangePermissionsButtonIcon => "item_icon_add";

		public bool ChangePermissionsButtonVisible => !Readonly;

		public ICommand ChangePermissionsCommand => new SimpleCommand(ShowSelector);

		private void ShowSelector()
		{
			// Checked here too, because the command can be invoked even when the button is hidden.
			if (Readonly)
			{
				return;
			}

			var selectorWidgetViewModel = _selectorFactory();
			// The owners already listed are passed in as preselected, so the dialog's final
			// selection is the complete desired set.
			var selectorParameters = new PermissionSelectorParameters
				{
					ConflictCheckingAllowed = true,

					CoreDataObject = _coreDataObject,
					ObjectTypeName = _coreDataObject.ObjectTypeName,
					SelectedOwnerGuids = (
											from entry in _items
											select entry.OwnerGuid
										 ).ToArray()
				};

			// The subclass adds its own settings to the parameters before they are assigned to the
			// selector.
			InitializePermissionSelectorParameters(_coreDataObject.Permissions.Direct, selectorParameters);

			selectorWidgetViewModel.Parameters = selectorParameters;

			// Only the OK button applies the selection; closing the dialog leaves the permissions
			// unchanged.
			var buttons = new List<DialogPopupButton>
				{
					new DialogPopupActionButton(Strings.DialogOkButtonText, DialogPopupButtonType.Positive, () => OnSelectorApplied(selectorWidgetViewModel)),
					new DialogPopupCloseButton()
				};

			_customPopupFactory.CreateDialogPopup(new PermissionSelectorFormContent(selectorWidgetViewModel), Caption, buttons).Show();
		}

		private void OnSelectorApplied(PermissionSelectorViewModelBase selectorWidgetViewModel)
		{
			// Example: existing owners {A, B} and selected {B, C} give remove {A} and add {C};
			// equal sets return without starting a batch.
			var existingOwnerGuids = new HashSet<GUID>(from entry in _items select entry.OwnerGuid);
			var newOwnerGuids = new HashSet<GUID>(from item in selectorWidgetViewModel.SelectedItems select item.OwnerGuid);

			var ownerGuidsToRemove = existingOwnerGuids.Except(newOwnerGuids).ToArray();
			var ownerGuidsToAdd = newOwnerGuids.Except(existingOwnerGuids).ToArray();

			if (!ownerGuidsToRemove.Any() && !ownerGuidsToAdd.Any())
			{
				return;
			}

			// All removals are applied before any additions, within a single batch change.
			_coreDataObject.Permissions.Direct.BatchChange(() =>
																 {
																	 foreach (var ownerGuidToRemove in ownerGuidsToRemove)
																	 {
																		 // For each owner, only the first responsible entry
																		 // found is removed; an owner with no matching entry
																		 // is skipped.
																		 var entryToRemove = _coreDataObject.Permissions.Direct.Entries.FirstOrDefault(
																				 entry => IsResponsibleForEntry(entry) && entry.Owner.Gguid == ownerGuidToRemove
																				 );

																		 if (entryToRemove != null)
																		 {
																			 _coreDataObject.Permissions.Direct.Remove(entryToRemove);
																		 }
																	 }

																	 foreach (var ownerGuidToAdd in ownerGuidsToAdd)
																	 {
																		 // An owner GUID not among the available permission
																		 // owners is silently skipped.
																		 if (_coreDataObject.Permissions.Direct.AvailablePermissionOwners.TryGetByGuid(
																				 ownerGuidToAdd,
																				 out var ownerToBeAdded
																				 ))
																		 {
																			 AddOwner(_coreDataObject.Permissions.Direct, ownerToBeAdded);
																		 }
																	 }
																 }
																);
		}

		public override void OnUnload()
		{
			// The handlers are detached before the base unload runs.
			UnregisterFromTimeIntervalFieldsForConflictCheck();

			_coreDataObject.Permissions.Direct.Changed -= OnDirectPermissionsChanged;

			base.OnUnload();
		}

		/// <summary>
		/// Decides whether the section applies at all to the given direct permissions; used by
		/// IsVisible.
		/// </summary>
		protected abstract bool IsSectionAvailable(ICoreDirectPermissionHandler directPermissions);

		/// <summary>
		/// Picks out the entries this section shows and edits; used to build items, filter change
		/// events and find entries to remove.
		/// </summary>
		protected abstract bool IsResponsibleForEntry(ICoreDirectPermissionEntry entry);

		protected abstract void InitializePermissionSelectorParameters(
			ICoreDirectPermissionHandler directPermissions,
			PermissionSelectorParameters parameters
			);

		/// <summary>
		/// Creates the entry for a newly selected owner; called inside the batch change.
		/// </summary>
		protected abstract void AddOwner(ICoreDirectPermissionHandler directPermissions, ICorePermissionOwner owner);

		//Inner types

		private class PermissionSelectorFormContent:
			ICustomFormContent
		{
			private readonly WidgetViewModel _widgetViewModel;

			public PermissionSelectorFormContent(WidgetViewModel widgetViewModel)
			{
				_widgetViewModel = widgetViewModel;
			}

			public void Configure(ICustomFormConfigurator configurator)
			{
				// Shows the selector widget as the root of a form styled as content.
				configurator
					.WithStyle(FormStyle.Content)
					.WithRootWidget(() => configurator.AddWidget(_widgetViewModel));
			}

			public void OnFormCreated(ICustomForm customForm)
			{
			}

			public void OnFormUnloading()
			{
			}
		}
	}
}
