using VelreRa.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.External.Editor;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Permission.Entry;
using DorvaLin.Core.Framework.Data.Permission.Invitation;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Layout.Popup;
using LorleRix.Backend;
using LorleRix.Backend.Services.Querying.SqlBuilder;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.External.Lists
{
    /// <summary>
    /// A widget, that shows a list of all external permissions.
    /// This is shown in a page in edit layout mode.
    /// </summary>
    public class ExternalPermissionListEditViewModel : ExternalPermissionListViewModelBase
    {
        private readonly ICrossControlFactory _crossControlFactory;
        private readonly IWindowManager _windowManager;
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly IBackend _backend;
        private readonly ISqlQueryBuilderFactory _sqlQueryBuilderFactory;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IDelayedExecutorFactory _delayedExecutorFactory;

        /// <summary>
        /// Empty until LoadInitialAsync finds a data object with external permissions. While empty,
        /// UpdateContent and the readonly/enabled handler have nothing to act on.
        /// </summary>
        public IReadOnlyList<ExternalPermissionListEditSectionViewModel> Sections { get; private set; } =
            Array.Empty<ExternalPermissionListEditSectionViewModel>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalPermissionListEditViewModel"/> class.
        /// </summary>
        public ExternalPermissionListEditViewModel(
            ICrossControlFactory crossControlFactory,
            IWindowManager windowManager,
            IPopupViewModelFactory popupViewModelFactory,
            IBackend backend,
            ISqlQueryBuilderFactory sqlQueryBuilderFactory,
            IDelayedExecutorFactory delayedExecutorFactory,
            IMainThreadDispatcher mainThreadDispatcher,
            IDeviceInfoProvider deviceInfoProvider)
        {
            _crossControlFactory       = crossControlFactory;
            _windowManager             = windowManager;
            _popupViewModelFactory     = popupViewModelFactory;
            _backend                   = backend;
            _sqlQueryBuilderFactory    = sqlQueryBuilderFactory;
            _delayedExecutorFactory    = delayedExecutorFactory;
            _mainThreadDispatcher      = mainThreadDispatcher;
            _deviceInfoProvider        = deviceInfoProvider;

            // Both aggregators share one handler because a section is enabled only when the widget
            // is neither readonly nor disabled. OnUnload removes these subscriptions.
            ReadonlyAggregator.ValueChanged += OnReadonlyEnabledChanged;
            EnabledAggregator.ValueChanged  += OnReadonlyEnabledChanged;
        }

        public override async Task LoadInitialAsync(IContext context)
        {
            await base.LoadInitialAsync(context);

            if (CoreDataObject != null)
            {
                // Materialized once so the iterator is not re-run. Re-running it would build new
                // section instances and lose their items and Enabled state.
                Sections = CreateSections().ToArray();
            }
        }

        private IEnumerable<ExternalPermissionListEditSectionViewModel> CreateSections()
        {
            // When external permissions replace direct ones, the organizer gets a section of its
            // own that is always shown disabled, with no add, edit or remove action.
            if (CoreDataObject.Permissions.External.ReplacesDirectPermissions)
            {
                yield return new ExternalPermissionListEditSectionViewModel(
                    Strings.PermissionInvitationStatusOrganizerListTitle,
                    displayEmailAddressesOnly: false,
                    openEditorAction: null,
                    entryRemoveAction: null,
                    primaryInvitationStatus: CorePermissionInvitationStatus.Organizer,
                    furtherInvitationStatuses: Array.Empty<CorePermissionInvitationStatus>())
                {
                    Enabled = false
                };
            }

            ExternalPermissionListEditSectionViewModel.ExternalPermissionOpenEditorAction addAction;
            bool showAdd;

            // In replace mode only the invited section keeps an editor. The accepted, tentative
            // and declined sections lose both the add button and the editor.
            if (CoreDataObject.Permissions.External.ReplacesDirectPermissions)
            {
                addAction = null;
                showAdd   = false;
            }
            else
            {
                addAction = OpenSelectorAsync;
                showAdd   = true;
            }

            // This section always opens the selector. showAdd (no replace mode) also means the
            // internal owners are shown by the internal widget, so the sections list e-mail
            // addresses only. Entries forwarded to additional users are grouped here with the
            // ones that have not responded.
            yield return new ExternalPermissionListEditSectionViewModel(
                Strings.PermissionInvitationStatusInvitedListTitle,
                showAdd,
                openEditorAction: OpenSelectorAsync,
                entryRemoveAction: RemovePermissionEntry,
                primaryInvitationStatus: CorePermissionInvitationStatus.NoResponse,
                furtherInvitationStatuses: new[] {CorePermissionInvitationStatus.ForwardedToAdditionalUsers});

            yield return new ExternalPermissionListEditSectionViewModel(
                Strings.PermissionInvitationStatusAcceptedListTitle,
                displayEmailAddressesOnly: showAdd,
                openEditorAction: addAction,
                entryRemoveAction: RemovePermissionEntry,
                primaryInvitationStatus: CorePermissionInvitationStatus.Accepted,
                furtherInvitationStatuses: Array.Empty<CorePermissionInvitationStatus>());

            yield return new ExternalPermissionListEditSectionViewModel(
                Strings.PermissionInvitationStatusTentativeListTitle,
                displayEmailAddressesOnly: showAdd,
                openEditorAction: addAction,
                entryRemoveAction: RemovePermissionEntry,
                primaryInvitationStatus: CorePermissionInvitationStatus.Tentative,
                furtherInvitationStatuses: Array.Empty<CorePermissionInvitationStatus>());

            yield return new ExternalPermissionListEditSectionViewModel(
                Strings.PermissionInvitationStatusDeclinedListTitle,
                displayEmailAddressesOnly: showAdd,
                openEditorAction: addAction,
                entryRemoveAction: RemovePermissionEntry,
                primaryInvitationStatus: CorePermissionInvitationStatus.Declined,
                furtherInvitationStatuses: Array.Empty<CorePermissionInvitationStatus>());
        }

        /// <summary>
        /// Each section takes its own statuses from the full entry list. Removability is checked
        /// per entry against the data object, not per section.
        /// </summary>
        protected override void UpdateContent(IReadOnlyCollection<ICoreExternalPermissionEntry> allEntries)
        {
            foreach (var section in Sections)
            {
                section.FilterAndSetItems(allEntries,
                                          isRemovableFunc: entry => CoreDataObject.Permissions.External.CanRemove(entry));
            }
        }

        private void OnReadonlyEnabledChanged(object sender, ConditionValueChangedArgs eventArgs)
        {
            foreach (var section in Sections)
            {
                section.Enabled = !Readonly && !Disabled;
            }
        }

        /// <summary>
        /// The selector opens only while the server is reachable. Otherwise the user gets a hint
        /// dialog and the returned task is already complete. The popup is fire-and-forget, so the
        /// task completes before the user has edited anything.
        /// </summary>
        private Task OpenSelectorAsync(
            string                                        caption,
            CorePermissionInvitationStatus                invitationStatus,
            IReadOnlyList<ICoreExternalPermissionEntry> permissionEntries)
        {
            if (_deviceInfoProvider.ConnectionToTheServerAvailable == false)
            {
                _windowManager.ShowDialog(Strings.DialogHintTitle, Strings.ErrorMessageRequireInternetConnection);
                return Task.CompletedTask;
            }

            var data = new ExternalPermissionsEditorData(
                invitationStatus,
                permissionEntries,
                CoreDataObject.Permissions.External.Organizer,
                CoreDataObject.Permissions.External.AvailableInternalOwners,
                ApplyExternalPermissionChanges);

            var page = new ExternalPermissionsEditorPage(
                _crossControlFactory,
                _backend,
                _sqlQueryBuilderFactory,
                _delayedExecutorFactory,
                _mainThreadDispatcher,
                caption,
                CoreDataObject.Permissions.External.ReplacesDirectPermissions,
                data);

            var popup = _popupViewModelFactory.CreateFromPage(page, PopupStyle.Dialog);

            _windowManager.ShowPopup(popup);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Called back by the editor. Returning false tells the editor the changes were not
        /// applied. Returning true when there is no data object lets the editor close without doing
        /// anything.
        /// </summary>
        private bool ApplyExternalPermissionChanges(
            CorePermissionInvitationStatus               invitationStatus,
            IReadOnlyList<ExternalPermissionEditorAddedEmailAddress>         addedEmailAddresses,
            IReadOnlyList<ICorePermissionOwner>        addedInternalOwners,
            IReadOnlyList<ICoreExternalPermissionEntry> removedEntries)
        {
            if (CoreDataObject == null)
            {
                return true;
            }

            // Adding internal owners alone is allowed offline. Only added email addresses or
            // removed entries need the server.
            if (_deviceInfoProvider.ConnectionToTheServerAvailable == false &&
                (addedEmailAddresses.Any() || removedEntries.Any()))
            {
                _windowManager.ShowDialog(Strings.DialogHintTitle, Strings.ErrorMessageRequireInternetConnection);
                return false;
            }

            foreach (var addedEmailAddress in addedEmailAddresses)
            {
                // The first argument is always an empty string. The address and its AddressGuid
                // identify the new entry, which takes the status of the section that opened the
                // editor.
                CoreDataObject.Permissions.External
                              .Set(
                                  string.Empty,
                                  addedEmailAddress.EmailAddress,
                                  invitationStatus,
                                  addedEmailAddress.AddressGuid);
            }

            foreach (var addedInternalOwner in addedInternalOwners)
            {
                CoreDataObject.Permissions.External.Set(addedInternalOwner, invitationStatus);
            }

            // Removals run after the additions, in the order the editor listed them.
            foreach (var removedEntry in removedEntries)
            {
                CoreDataObject.Permissions.External.Remove(removedEntry);
            }

            return true;
        }

        /// <summary>
        /// A null entry or a missing data object is ignored without notice. Going offline shows the
        /// same hint dialog as the editor does.
        /// </summary>
        private void RemovePermissionEntry(ICoreExternalPermissionEntry permissionEntry)
        {
            if (CoreDataObject == null || permissionEntry == null)
            {
                return;
            }

            if (_deviceInfoProvider.ConnectionToTheServerAvailable == false)
            {
                _windowManager.ShowDialog(Strings.DialogHintTitle, Strings.ErrorMessageRequireInternetConnection);
                return;
            }

            CoreDataObject.Permissions.External.Remove(permissionEntry);
        }

        public override void OnUnload()
        {
            // Unsubscribe before the base unload, which detaches from the data object's Changed
            // event.
            ReadonlyAggregator.ValueChanged -= OnReadonlyEnabledChanged;
            EnabledAggregator.ValueChanged  -= OnReadonlyEnabledChanged;

            base.OnUnload();
        }
    }
}
