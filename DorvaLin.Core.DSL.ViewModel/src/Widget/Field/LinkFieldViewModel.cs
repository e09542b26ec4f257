/*
 * Shows one link from the form's data object to a target record as a field. It loads the current
 * link and displays its summary caption, description, icon and deactivated flag. In edit mode the
 * user can pick, replace, edit or remove the target, and in read mode the user can open it.
 * ApplyContext loads the link through InitializeTargetAsync and then subscribes to the value's
 * Changed event. Added and Removed changes flow through OnLinkChanged into SetTargetAsync, which
 * stores _currentLink and refreshes the has-value notifications and the summary content. Mandatory
 * state combines the base rule, the backing field definition, the data object's type status and an
 * optional script evaluator, and OnUnload removes the handlers that ApplyContext and
 * InitializeMandatoryScript added.
 */
using VelreRa.Extensions;
using VelreRa.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Context;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Data.Linking;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton;
using DorvaLin.Core.Framework.Common;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Evaluators;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Common.Validation;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Data.Loader;
using DorvaLin.Core.Framework.Data.Summaries;
using DorvaLin.Core.Framework.Data.ValueType;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Framework.Widget;
using LorleRix.Backend;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
    /// <summary>
    /// Field view model whose value is an ILinkValue; the link it currently shows is cached in
    /// _currentLink instead of being read from Value on each access.
    /// </summary>
    public class LinkFieldViewModel : FieldViewModel<ILinkValue>, ILinkFieldViewModel
    {
        private static readonly ILogger Logger = LogManager.Get<LinkFieldViewModel>();

        private readonly IAvailabilitySet _availabilitySet;
        private readonly ILinkSearchNavigationFactory _linkSearchNavigationFactory;
        private readonly IRecordNavigationFactory _recordNavigationFactory;
        private readonly INavigationService _navigationService;
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly IImageProviders _imageProviders;
        private readonly IWindowManager _windowManager;
        private readonly IScriptEvaluatorFactory _scriptEvaluatorFactory;

        /// <summary>
        /// Link currently displayed; null means the field counts as empty. It is written only by
        /// SetTargetAsync, and the commands read it to choose between replacing and setting a
        /// target and to know which link to edit or remove.
        /// </summary>
        private ICoreLink _currentLink;
        private ICrossImage _linkIcon;
        private bool _deactivated;

        /// <summary>
        /// Both button fields are created only in edit mode by CreateEditActionButtons and stay
        /// null otherwise, which is why UpdateActionButtonVisibilities checks each for null.
        /// </summary>
        private FieldActionButtonViewModel _editActionButton;
        private FieldActionButtonViewModel _removeActionButton;

        public LinkFieldViewModel(
            IAvailabilitySet availabilitySet,
            ILinkSearchNavigationFactory linkSearchNavigationFactory,
            IRecordNavigationFactory recordNavigationFactory,
            INavigationService navigationService,
            IDataObjectRepository dataObjectRepository,
            ICoreDataObjectFactory coreDataObjectFactory,
            IImageProviders imageProviders,
            IWindowManager windowManager,
            IMainThreadDispatcher mainThreadDispatcher,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IScriptEvaluatorFactory scriptEvaluatorFactory
        ) : base(mainThreadDispatcher, objectTypeDefinitionRepository, imageProviders, scriptEvaluatorFactory)
        {
            _availabilitySet = availabilitySet;
            _linkSearchNavigationFactory = linkSearchNavigationFactory;
            _recordNavigationFactory = recordNavigationFactory;
            _navigationService = navigationService;
            _dataObjectRepository = dataObjectRepository;
            _coreDataObjectFactory = coreDataObjectFactory;
            _imageProviders = imageProviders;
            _windowManager = windowManager;
            _scriptEvaluatorFactory = scriptEvaluatorFactory;
        }

        public override void Initialize()
        {
            base.Initialize();

            // Edit and remove buttons exist only in edit mode.
            if (Mode == FormState.Edit)
            {
                CreateEditActionButtons();
            }
        }

        ICoreDataObject ILinkFieldViewModel.DataObject => DataObject;
        string ILinkFieldViewModel.FieldCaption => Field?.Caption;

        private ILinkFieldWidgetDefinition LinkFieldDefinition => Definition as ILinkFieldWidgetDefinition;

        /// <summary>
        /// In edit mode the field counts as visible whenever a link value exists, whether or not a
        /// target is linked.
        /// </summary>
        protected override bool VisibleInEditMode => Value != null;

        /// <summary>
        /// Emptiness follows the cached link, not Value, so a field with a link value but no target
        /// counts as empty.
        /// </summary>
        protected override bool ValueIsEmpty => _currentLink == null;

        /// <summary>
        /// Editing needs a link value and, when a target is set, the value's permission to remove
        /// that link; with no target only the base rule and a non-null Value apply.
        /// </summary>
        protected override bool IsEditable =>
            base.IsEditable && Value != null && (_currentLink == null || Value.CanRemoveLink(_currentLink));

        public override async Task LoadInitialAsync(IContext context)
        {
            await base.LoadInitialAsync(context);

            // The mandatory script is set up only in edit mode, so in other modes its part of
            // GetMandatoryState is false.
            if (Mode == FormState.Edit)
            {
                InitializeMandatoryScript();
            }
        }

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);

            if (Value != null)
            {
                // Passing alwaysUpdateContent makes the first load fill caption, description and
                // icon even when both the loaded link and _currentLink are null, a case that
                // otherwise refreshes nothing.
                await InitializeTargetAsync();
                await NotifyDelayedValueInitializationAsync();

                // Register the value changed here (after loading), otherwise adding data objects to the unit of works does trigger the change
                if (Value != null)
                {
                    Value.Changed += OnLinkChanged;
                }
            }
        }

        protected override void OnFieldAttached()
        {
            base.OnFieldAttached();

            // Registration here and removal in OnFieldDetaching run the same mode and backing
            // field checks, so they pair up.
            RegisterValidationEvents();
        }

        protected override void OnFieldDetaching()
        {
            UnregisterValidationEvents();

            base.OnFieldDetaching();
        }

        /// <summary>
        /// Reads the link from Value inside the progress wrapper and forces a content refresh for
        /// it.
        /// </summary>
        private Task InitializeTargetAsync() =>
            ExecuteWithProgressAsync(async () =>
            {
                var link = await Value.GetLinkAsync();
                await SetTargetAsync(link, true);
            });

        /// <summary>
        /// Fire-and-forget wrapper for the synchronous Changed handler; the task is passed to
        /// Forget instead of being awaited.
        /// </summary>
        private void SetTarget(ICoreLink link)
        {
            SetTargetAsync(link).Forget();
        }

        private async Task SetTargetAsync(ICoreLink link, bool alwaysUpdateContent = false)
        {
            // True only for a null-to-link or link-to-null transition; replacing link A by link B
            // leaves it false and relies on the Equals check below to refresh content.
            var hasValueChange = (_currentLink == null && link != null) || (_currentLink != null && link == null);
            // Content is refreshed on forced loads, on empty/non-empty transitions, or when a
            // non-null current link differs from the new one; setting an equal link again
            // refreshes nothing.
            var updateContent = alwaysUpdateContent || hasValueChange || (_currentLink != null && !_currentLink.Equals(link));

            // Stored before the notifications so that HasValue, ValueIsEmpty and the button states
            // already see the new link.
            _currentLink = link;

            if (hasValueChange)
            {
                UpdateHasValueChange();
            }

            if (updateContent)
            {
                await UpdateContentAsync();
            }
        }

        private void OnLinkChanged(ICoreDataObject coreDataObject, CoreLinkChangedEventArgs eventArgs)
        {
            // Only Added and Removed change the display and any other change kind is ignored;
            // Added shows the event's link, Removed clears the field.
            switch (eventArgs.Change)
            {
                case CoreLinkChange.Added:
                    SetTarget(eventArgs.Link);
                    break;
                case CoreLinkChange.Removed:
                    SetTarget(null);
                    break;
            }
        }

        private string _caption = string.Empty;
        public string Caption
        {
            get { return _caption; }
            set 
            {
                _caption = value;
                OnPropertyChanged(nameof(Caption));
            }
        }

        private string _description = string.Empty;
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        public ICrossImage LinkIcon
        {
            get { return _linkIcon; }
            set
            {
                _linkIcon = value;
                OnPropertyChanged(nameof(LinkIcon));
            }
        }

        public bool Deactivated
        {
            get { return _deactivated; }
            set
            {
                _deactivated = value;
                OnPropertyChanged(nameof(Deactivated));
            }
        }

        private void UpdateHasValueChange()
        {
            // Progress starts before dispatching and finishes in the dispatched action's finally
            // block, so a throwing property-changed handler still finishes it.
            OwnerForm?.ProgressTracker.Start();

            MainThreadDispatcher.Invoke(() =>
            {
                try
                {
                    OnPropertyChanged(nameof(HasValue));
                    OnPropertyChanged(nameof(InputState));
                    OnPropertyChanged(nameof(IsNavigatable));
                    OnValueChanged();
                }
                finally
                {
                    OwnerForm?.ProgressTracker.Finish();
                }
            });
        }

        private async Task UpdateContentAsync()
        {
            OwnerForm?.ProgressTracker.Start();

            // The summary is fetched before switching to the main thread; with no link the empty
            // summary values are applied and the icon is set to null.
            var summaryValues = _currentLink != null ? await Value.GetSummaryAsync(_currentLink) : SummaryValues.Empty;

            var linkIcon = _currentLink != null ? _imageProviders.GetIconImage(summaryValues.Icon) : null;

            MainThreadDispatcher.Invoke(() =>
            {
                try
                {
                    // Button states are refreshed together with the summary, after SetTargetAsync
                    // has changed _currentLink.
                    UpdateActionButtonStates();

                    Caption = summaryValues.Caption;
                    Description = summaryValues.Description;
                    LinkIcon = linkIcon;
                    Deactivated = summaryValues.Deactivated;
                }
                finally
                {
                    OwnerForm?.ProgressTracker.Finish();
                }
            });
        }

        /// <summary>
        /// Both buttons start hidden above the line, and UpdateActionButtonVisibilities decides
        /// when they appear; virtual so derived fields can supply other buttons.
        /// </summary>
        protected virtual void CreateEditActionButtons()
        {
            // Button for navigating to the link target
            _editActionButton = new FieldActionButtonViewModel("command_edit", EditTargetCommand, ActionButtonType.AboveTheLine) { Visibility = false };
            AddActionButton(_editActionButton);

            // Button for deleting a link
            _removeActionButton = new FieldActionButtonViewModel("icon_remove_blue", RemoveTargetCommand, ActionButtonType.AboveTheLine) { Visibility = false };
            AddActionButton(_removeActionButton);
        }

        protected override void UpdateActionButtonVisibilities()
        {
            base.UpdateActionButtonVisibilities();

            var fieldInputState = InputState;

            if (_editActionButton != null)
            {
                // The edit button needs an editable field, a current link, that link's target
                // present as a child node in the data object's editing tree, and editing
                // availability in the availability set.
                _editActionButton.Visibility = fieldInputState == FieldInputState.Editable && _currentLink != null && DataObject != null && DataObject.Editing.Node.TryGetChild(_currentLink, out _) && _availabilitySet.DataObjectEditingAvailable;
            }

            if (_removeActionButton != null)
            {
                // The remove button only needs an editable field with a value.
                _removeActionButton.Visibility = fieldInputState == FieldInputState.Editable && HasValue;
            }
        }

        #region Mandatory field handling

        /// <summary>
        /// Definition of the field named by BackingField on the current data object; null when no
        /// backing field is configured, there is no data object, or the field is not found.
        /// </summary>
        private IFieldDefinition BackingFieldDefinition => 
            string.IsNullOrEmpty(FieldDefinition?.BackingField) ? 
            null : 
            DataObject?[FieldDefinition.BackingField]?.Definition;

        /// <summary>
        /// Either the base rule or GetMandatoryState makes the field mandatory; neither one can
        /// make it optional when the other says mandatory.
        /// </summary>
        protected override bool Mandatory => 
            base.Mandatory || GetMandatoryState();

        /// <summary>
        /// A missing backing field definition counts as not recommended.
        /// </summary>
        protected override bool Recommended => 
            base.Recommended || (BackingFieldDefinition?.Recommended ?? false);

        private void InitializeMandatoryScript()
        {
            // Without a Mandatory property on the link field definition no evaluator is created,
            // and the script part of GetMandatoryState then falls back to false.
            if (LinkFieldDefinition?.Mandatory == null)
            {
                return;
            }

            // The script context is read through the provider when evaluated, so OwnerForm is
            // resolved at that time and not at creation.
            _mandatoryScriptEvaluator = _scriptEvaluatorFactory.CreateNullableForScriptableProperty<bool>(new ScriptContextProvider(() => OwnerForm?.ScriptContext), LinkFieldDefinition.Mandatory);
            // Script value changes re-run validation; the handler is removed again in OnUnload.
            _mandatoryScriptEvaluator.ValueChanged += OnMandatoryScriptChanged;
        }

        private IValueEvaluator<bool?> _mandatoryScriptEvaluator;

        private void RegisterValidationEvents()
        {
            // Only edit mode tracks type status changes; UnregisterValidationEvents uses the same
            // guard so adding and removing stay paired.
            if (Mode != FormState.Edit)
            {
                return;
            }

            // Subscribes only when the backing field's mandatory flag depends on type status,
            // since otherwise a type status change cannot change Mandatory.
            if (IsTypeStatusDependentMandatoryBackingField())
            {
                DataObject.TypeStatus.TypeStatusChanged += OnTypeStatusChanged;
            }
        }

        private void UnregisterValidationEvents()
        {
            if (Mode != FormState.Edit)
            {
                return;
            }

            if (IsTypeStatusDependentMandatoryBackingField())
            {
                DataObject.TypeStatus.TypeStatusChanged -= OnTypeStatusChanged;
            }
        }

        /// <summary>
        /// DataObject is dereferenced directly because BackingFieldDefinition is already null
        /// whenever DataObject is null.
        /// </summary>
        private bool IsTypeStatusDependentMandatoryBackingField() =>
            BackingFieldDefinition != null && DataObject.TypeStatus.IsTypeStatusDependentMandatoryField(BackingFieldDefinition.FieldName);

        /// <summary>
        /// Type status and mandatory script changes both end in RefreshValidationState so the
        /// mandatory marking follows the new state.
        /// </summary>
        private void OnTypeStatusChanged(object sender, EventArgs eventArgs)
        {
            RefreshValidationState();
        }

        private void OnMandatoryScriptChanged(IValueEvaluator valueEvaluator)
        {
            RefreshValidationState();
        }

        private bool GetMandatoryState()
        {
            // Checks run in order: static mandatory flag, then the type-status rule, then the
            // script, and the first true wins; e.g. flag false, rule false and script value null
            // gives false.
            if (BackingFieldDefinition != null)
            {
                if (BackingFieldDefinition.Mandatory || DataObject.TypeStatus.IsMandatoryFieldForCurrentTypeStatus(BackingFieldDefinition.FieldName))
                {
                    return true;
                }
            }

            return _mandatoryScriptEvaluator?.GetValue() ?? false;
        }

        #endregion

        #region Commands

        public IAsyncCommand OpenTargetSelectorCommand => new AsyncCommand(OpenTargetSelectorAsync);

        /// <summary>
        /// Runs the last enabled and visible next-to-the-line button, if any; with no such button
        /// nothing happens.
        /// </summary>
        private async Task OpenTargetSelectorAsync()
        {
            var actionButton = ActionButtons.LastOrDefault(button => button.Enabled && button.Visibility && button.Type == ActionButtonType.NextToTheLine);

            if (actionButton != null)
            {
                await actionButton.ExecuteCommand.ExecuteAsync(null);
            }
        }

        Task ILinkFieldViewModel.SetLinkTargetAsync(CoreDataObjectAsyncProvider provider) =>
            SetLinkTargetAsync(provider);

        async Task ILinkFieldViewModel.SetLinkTargetFromLinkSearchFormAsync(bool disableCreation)
        {
            // Completed by the search form callback with the selected object; TrySetResult means
            // only the first selection counts and later ones are ignored.
            var targetSelectionTaskCompletionSource = new TaskCompletionSource<ICoreDataObject>();
            LinkSearchFormSelection selection = null;

            Task OnSelectedTarget(LinkSearchFormSelection linkSearchFormSelection)
            {
                selection = linkSearchFormSelection;

                targetSelectionTaskCompletionSource.TrySetResult(linkSearchFormSelection.SelectedCoreDataObject);

                return Task.CompletedTask;
            }

            // The second argument runs only when setting the target fails with a message, and asks
            // the stored search form selection to keep the selector open so another record can be
            // picked.
            await SetLinkTargetAsync(async progressTracker =>
            {
                try
                {
                    var query = GetLinkSearchQuery();

                    var builder = _linkSearchNavigationFactory
                        .CreateForLinkField(OwnerForm, DataObject, Field.FieldName, Value.TargetObjectType, Value.LinkDefinition)
                        .WithQuery(query)
                        .WithCallback(OnSelectedTarget);

                    // Creation is disabled when the caller asks for it or when a context query
                    // with a filter narrows the search.
                    if (disableCreation || query?.Filter != null)
                    {
                        builder = builder.WithCreationDisabled();
                    }

                    var navigationService = _navigationService;

                    var request = await builder.BuildAsync();

                    navigationService.Navigate(request);
                }
                catch (InvalidNavigationException ex)
                {
                    // Navigation failures are only logged; the code still goes on to await the
                    // task source, which only the callback completes.
                    Logger.Error("Failed navigating to the link search form.", ex);
                }

                // Hands the selected object back to SetLinkTargetAsync, which then links it.
                return await InteractableTaskExecutor.YieldAndAwaitAsync(targetSelectionTaskCompletionSource);
            }, () => selection?.KeepSelectorOpen());
        }

        private async Task SetLinkTargetAsync(CoreDataObjectAsyncProvider provider, Action onSetTargetFailedAction = null)
        {
            // Linking is done only in edit mode with a link value; otherwise the provider is never
            // called.
            if (Value == null || Mode != FormState.Edit)
            {
                return;
            }

            // Replacing a link to an uncommitted nested record only shows a hint; unlike
            // RemoveTargetAsync there is no cancel choice.
            if (IsUncommittedChild(_currentLink))
            {
                await ShowUnlinkUncommittedChildWarningMessageAsync(_currentLink);
            }

            // The provider receives the form's progress tracker, which is null without an owner
            // form; a null result means nothing was selected and the link stays as it is.
            var targetCoreDataObject = await provider(OwnerForm?.ProgressTracker);

            if (targetCoreDataObject != null)
            {
                await ExecuteWithProgressAsync(async () =>
                {
                    try
                    {
                        // The selected object is reloaded by object type and GGUID before linking;
                        // a backend failure is logged and leaves the link unchanged.
                        targetCoreDataObject = await _dataObjectRepository.GetAsync(targetCoreDataObject.ObjectType, targetCoreDataObject.GGUID);
                    }
                    catch (BackendException ex)
                    {
                        Logger.Error("Failed getting the new link target.", ex);
                        return;
                    }

                    CoreLinkChangeResult coreLinkChangeResult;

                    // With a current link its target is replaced, otherwise a new link target is
                    // set.
                    if (_currentLink != null)
                    {
                        coreLinkChangeResult = await Value.ReplaceLinkTargetAsync(_currentLink, targetCoreDataObject);
                    }
                    else
                    {
                        coreLinkChangeResult = await Value.SetLinkTargetAsync(targetCoreDataObject);
                    }

                    // A failure without a display message stays silent; only failures with a
                    // message run the failure action and show an error dialog.
                    if (!coreLinkChangeResult.Success && !string.IsNullOrEmpty(coreLinkChangeResult.DisplayMessage))
                    {
                        onSetTargetFailedAction?.Invoke();

                        await _windowManager.ShowDialogAsync(Strings.ErrorTitle, coreLinkChangeResult.DisplayMessage);
                    }
                });
            }
        }

        private Query GetLinkSearchQuery()
        {
            // Returns the query of the mass data context item named by the search filter, or null
            // when no name is configured, the form has no context, or no item of that name and
            // type exists.
            var queryContextItemName = LinkFieldDefinition?.SearchFilter?.ContextItemName;
            if (string.IsNullOrEmpty(queryContextItemName))
            {
                return null;
            }

            if (OwnerForm?.Context == null || !OwnerForm.Context.TryGet<IMassDataContextItemWithQuery>(queryContextItemName, out var queryContextItem))
            {
                return null;
            }

            return queryContextItem.Query;
        }

        public IAsyncCommand EditTargetCommand => new AsyncCommand(EditTargetAsync);

        private async Task EditTargetAsync()
        {
            // Editing needs a target GUID on the current link and editing availability; otherwise
            // the command does nothing.
            if (_currentLink?.TargetGuid != null && _availabilitySet.DataObjectEditingAvailable)
            {
                await ExecuteWithProgressAsync(async () =>
                {
                    ICoreDataObject targetCoreDataObject = null;
                    ICoreDataObject targetCoreDataObjectForEdit = null;

                    try
                    {
                        // Loaded with cached loading off and without tagging the record as
                        // recently used, so the edit does not start from a cached copy.
                        targetCoreDataObject = await _dataObjectRepository.GetAsync(_currentLink.TargetObjectType, _currentLink.TargetGuid, new DataLoadingOptions().WithCachedLoading(false).WithTagAsRecentlyUsed(false));
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("Failed getting data object for editing.", ex);
                        await _windowManager.ShowDialogAsync(Strings.DialogHintTitle, Strings.ErrorMessageDataCanNotBeLoaded);
                        return;
                    }

                    if (!targetCoreDataObject.Editable)
                    {
                        await _windowManager.ShowDialogAsync(Strings.DialogHintTitle, Strings.ErrorMessageNoPermission);
                        return;
                    }

                    // If the field was unloaded during loading, stop before nesting an edit copy
                    // into the data object.
                    if (IsUnloaded)
                    {
                        return;
                    }

                    // A clone is edited instead of the loaded object, and it is nested into this
                    // data object's editing under the value's link definition before the edit form
                    // opens.
                    targetCoreDataObjectForEdit = _coreDataObjectFactory.CloneForEditing(targetCoreDataObject);
                    await DataObject.Editing.NestAsync(targetCoreDataObjectForEdit, Value.LinkDefinition);

                    try
                    {
                        // The edit form receives this data object as exported link source.
                        var builder = _recordNavigationFactory.CreateForEdit(OwnerForm, targetCoreDataObjectForEdit).WithExportedLinkSource(DataObject);
                        var request = builder.Build();

                        _navigationService.Navigate(request);
                    }
                    catch (InvalidNavigationException ex)
                    {
                        Logger.Error("Failed to navigate to edit form", ex);
                        await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageUnknownError);
                    }
                });
            }
        }

        public IAsyncCommand RemoveTargetCommand => new AsyncCommand(RemoveTargetAsync);

        private async Task RemoveTargetAsync()
        {
            if (Value == null || _currentLink == null || Mode != FormState.Edit)
            {
                return;
            }

            // Removing a link to an uncommitted nested record needs confirmation first; any answer
            // other than positive keeps the link.
            if (IsUncommittedChild(_currentLink) && !await ConfirmUnlinkUncommittedChildAsync(_currentLink))
            {
                return;
            }

            // The display is not changed here; _currentLink is cleared only through OnLinkChanged
            // when the value reports a Removed change.
            Value.RemoveLink(_currentLink);
        }

        #endregion

        #region Navigation to link target form

        /// <summary>
        /// Navigation is offered only in read mode, outside popup-styled forms, and when a link is
        /// set.
        /// </summary>
        public bool IsNavigatable =>
            Mode == FormState.Read && (OwnerForm?.PopupStyle == null) && HasValue;

        public IAsyncCommand NavigateToTargetCommand => new AsyncCommand(NavigateToTargetAsync);

        private async Task NavigateToTargetAsync()
        {
            if (!IsNavigatable)
            {
                return;
            }

            try
            {
                var targetDataObject = await _currentLink.GetTargetCoreDataObjectAsync();
                // A null target means the record was deleted or cannot be accessed, which gets its
                // own error message.
                if (targetDataObject == null)
                {
                    await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageDataObjectDeletedOrAccessDenied);
                    return;
                }
                // The target is exported as the main context item, with a list that holds only
                // that record.
                var contextItem = new DataObjectWithCustomMassDataContextItem(new[] { targetDataObject }, targetDataObject, null);
                var request = new IntentProperty("smartdesign.base.OpenRecordWithList");
                _navigationService.Navigate(OwnerForm, request, new NavigationOptions().WithExportedContext(exportedContext => exportedContext.ExportMain(contextItem)));
            }
            catch (Exception ex)
            {
                // Any other failure is logged and reported with a generic navigation error.
                Logger.Error("Failed navigating to the link target.", ex);
                _windowManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageNavigateToLink);
            }
        }

        #endregion

        #region Unlink uncommitted child confirmation

        /// <summary>
        /// True only when the link's target is an uncommitted child node in the current editing
        /// tree; a null link or data object gives false.
        /// </summary>
        private bool IsUncommittedChild(ICoreLink linkToChild) =>
            linkToChild != null
            && DataObject != null
            && DataObject.Editing.Node.TryGetChild(linkToChild, out var childNode)
            && childNode.IsUncommitted;

        private async Task ShowUnlinkUncommittedChildWarningMessageAsync(ICoreLink linkToChild)
        {
            string message = CreateUnlinkUncommittedChildWarningMessage(linkToChild);
            await _windowManager.ShowDialogAsync(Strings.DialogHintTitle, message);
        }

        private async Task<bool> ConfirmUnlinkUncommittedChildAsync(ICoreLink linkToChild)
        {
            string message = CreateUnlinkUncommittedChildWarningMessage(linkToChild);
            var dialogViewModel = DialogBuilder.CreateDialog(Strings.DialogHintTitle, message)
                .WithNegativeAction(Strings.DialogCancel)
                .WithPositiveAction(Strings.NestedEditDiscardNestedRecordsDialogPositiveCaption)
                .Build();
            // True only for the positive action; cancel or any other dialog result keeps the link.
            return await _windowManager.ShowDialogAsync(dialogViewModel) == DialogResult.Positive;
        }

        private string CreateUnlinkUncommittedChildWarningMessage(ICoreLink linkToChild)
        {
            // Picks the stronger message when any direct child of that node is itself uncommitted.
            if (DataObject.Editing.Node.TryGetChild(linkToChild, out var child) && child.Children.Any(node => node.IsUncommitted))
            {
                return Strings.NestedEditUnlinkUncommittedRecordWithNestedRecordsDialogMessage;
            }
            else
            {
                return Strings.NestedEditUnlinkUncommittedRecordDialogMessage;
            }
        }
        #endregion

        public override void OnUnload()
        {
            // Removes the handlers added in ApplyContext and InitializeMandatoryScript before the
            // base unload runs.
            if (Value != null)
            {
                Value.Changed -= OnLinkChanged;
            }

            if(_mandatoryScriptEvaluator != null)
            {
                _mandatoryScriptEvaluator.ValueChanged -= OnMandatoryScriptChanged;
            }

            base.OnUnload();
        }
    }
}
