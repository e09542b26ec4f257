using System.Collections.Generic;
using System.Threading.Tasks;
using VelreRa.Util;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Data.Permission.Entry;
using DorvaLin.Core.Framework.Data.Permission.Invitation;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using LorleRix.Backend;
using LorleRix.Backend.Services.Querying.SqlBuilder;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.External
{
    /// <summary>
    /// The edit <see cref="ExternalPermissionsViewModelBase"/>.
    /// </summary>
    public class ExternalPermissionsEditViewModel : ExternalPermissionsViewModelBase
    {
        /// <summary>
        /// The factory of the GUI controls of the main application.
        /// </summary>
        private readonly ICrossControlFactory _crossControlFactory;

        /// <summary>
        /// The application's <see cref="IWindowManager"/>.
        /// </summary>
        private readonly IWindowManager _windowManager;

        /// <summary>
        /// The <see cref="IPopupViewModelFactory"/>.
        /// </summary>
        private readonly IPopupViewModelFactory _popupViewModelFactory;

        /// <summary>
        /// The <see cref="IBackend"/>.
        /// </summary>
        private readonly IBackend _backend;

        /// <summary>
        /// The <see cref="ISqlQueryBuilderFactory"/>.
        /// </summary>
        private readonly ISqlQueryBuilderFactory _sqlQueryBuilderFactory;

        /// <summary>
        /// The <see cref="IMainThreadDispatcher"/> instances.
        /// </summary>
        private readonly IMainThreadDispatcher _mainThreadDispatcher;

        /// <summary>
        /// Provider of device information.
        /// </summary>
        private readonly IDeviceInfoProvider _deviceInfoProvider;

        /// <summary>
        /// The <see cref="IDelayedExecutorFactory"/>.
        /// </summary>
        private readonly IDelayedExecutorFactory _delayedExecutorFactory;

        /// <summary>
        /// The sections of this view model.
        /// </summary>
        public IReadOnlyList<ExternalPermissionsEditSectionViewModel> Sections { get; }

        /// <summary>
        /// Initializes.
        /// </summary>
        /// <param name="crossControlFactory">The GUI cross-platform control factory.</param>
        /// <param name="windowManager">The window manager.</param>
        /// <param name="popupViewModelFactory">The <see cref="IPopupViewModelFactory"/>.</param>
        /// <param name="backend">The backend.</param>
        /// <param name="sqlQueryBuilderFactory">The SQL query builder factory.</param>
        /// <param name="delayedExecutorFactory">The <see cref="IDelayedExecutorFactory"/>.</param>
        /// <param name="mainThreadDispatcher">The main thread dispatcher.</param>
        /// <param name="deviceInfoProvider">Provider of device information.</param>
        public ExternalPermissionsEditViewModel(ICrossControlFactory crossControlFactory, IWindowManager windowManager, IPopupViewModelFactory popupViewModelFactory, IBackend backend, ISqlQueryBuilderFactory sqlQueryBuilderFactory, IDelayedExecutorFactory delayedExecutorFactory, IMainThreadDispatcher mainThreadDispatcher, IDeviceInfoProvider deviceInfoProvider)
        {
            _crossControlFactory = crossControlFactory;
            _windowManager = windowManager;
            _popupViewModelFactory = popupViewModelFactory;
            _backend = backend;
            _sqlQueryBuilderFactory = sqlQueryBuilderFactory;
            _delayedExecutorFactory = delayedExecutorFactory;
            _mainThreadDispatcher = mainThreadDispatcher;
            _deviceInfoProvider = deviceInfoProvider;

            // The sections are built once and never change. Invited and None share the first
            // section, so entries with no answer are listed as invited. Every section opens its
            // editor through OpenSelectorAsync.
            Sections = new[]
                       {
                           new ExternalPermissionsEditSectionViewModel(Strings.PermissionInvitationStatusInvitedListTitle, OpenSelectorAsync, CorePermissionInvitationStatus.Invited, CorePermissionInvitationStatus.None),
                           new ExternalPermissionsEditSectionViewModel(Strings.PermissionInvitationStatusAcceptedListTitle, OpenSelectorAsync, CorePermissionInvitationStatus.Accepted),
                           new ExternalPermissionsEditSectionViewModel(Strings.PermissionInvitationStatusTentativeListTitle, OpenSelectorAsync, CorePermissionInvitationStatus.Tentative),
                           new ExternalPermissionsEditSectionViewModel(Strings.PermissionInvitationStatusDeclinedListTitle, OpenSelectorAsync, CorePermissionInvitationStatus.Declined)
                       };

            // The readonly and enabled aggregators both feed one handler, which recomputes
            // Editable from both flags. These subscriptions are removed again in OnUnload.
            ReadonlyAggregator.ValueChanged += OnReadonlyEnabledChanged;
            EnabledAggregator.ValueChanged += OnReadonlyEnabledChanged;
        }

        /// <summary>
        /// Updates the content.
        /// </summary>
        /// <param name="allEntries">Map of all permission entries.</param>
        protected override void UpdateContent(IReadOnlyCollection<ICoreExternalPermissionEntry> allEntries)
        {
            // Each section filters the full entry set itself, so one entry shows in at most one
            // section, because no status belongs to two sections.
            foreach (var section in Sections)
            {
                section.FilterAndSetItems(allEntries);
            }
        }

        /// <summary>
        /// Called when a property of <see cref="Readonly"/> or <see cref="Disabled"/> changes.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">Arguments of the change's event.</param>
        private void OnReadonlyEnabledChanged(object sender, ConditionValueChangedArgs eventArgs)
        {
            foreach (var section in Sections)
            {
                // A section is editable only when the widget is neither readonly nor disabled.
                section.Editable = !Readonly && !Disabled;
            }
        }

        /// <summary>
        /// Opens an <see cref="ExternalPermissionsEditorPage"/> as a popup.
        /// </summary>
        /// <param name="caption">The caption for the page.</param>
        /// <param name="invitationStatus">The target status for entries that get added.</param>
        /// <param name="permissionEntries">The <see cref="ICoreExternalPermissionEntry"/>s to initialize the selector with.</param>
        private Task OpenSelectorAsync(string caption, CorePermissionInvitationStatus invitationStatus, IReadOnlyList<ICoreExternalPermissionEntry> permissionEntries)
        {
            // Editing needs a server connection. Without one, a hint dialog is shown and the
            // returned task completes without opening the editor.
            if (!_deviceInfoProvider.ConnectionToTheServerAvailable)
            {
                _windowManager.ShowDialog(Strings.DialogHintTitle, Strings.ErrorMessageRequireInternetConnection);

                return Task.CompletedTask;
            }

            var editor = new ExternalPermissionsEditorPage(_crossControlFactory,
                                                           _backend, _sqlQueryBuilderFactory,
                                                           _delayedExecutorFactory,
                                                           _mainThreadDispatcher,
                                                           _deviceInfoProvider,
                                                           _windowManager,
                                                           caption,
                                                           invitationStatus,
                                                           permissionEntries,
                                                           ApplyExternalPermissionChanges);
            // The editor is shown as a modal popup. Changes reach the data object only through the
            // ApplyExternalPermissionChanges callback, and the method returns without waiting for
            // the popup to close.
            var popupViewModel = _popupViewModelFactory.CreateFromPage(editor, PopupStyle.Modal);
            _windowManager.ShowPopup(popupViewModel);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Applies the added and removed <see cref="ICoreExternalPermissionEntry"/> to <see cref="ExternalPermissionsViewModelBase.CoreDataObject"/>.
        /// </summary>
        /// <param name="invitationStatus">The target status for the <paramref name="addedEmailAddresses"/> that get added.</param>
        /// <param name="addedEmailAddresses">E-mail addresses of entries that got added by the user.</param>
        /// <param name="removedEntries">Entries that got removed by the user.</param>
        private void ApplyExternalPermissionChanges(CorePermissionInvitationStatus invitationStatus, IReadOnlyList<string> addedEmailAddresses, IReadOnlyList<ICoreExternalPermissionEntry> removedEntries)
        {
            // Changes are dropped when no data object was assigned by ApplyContext.
            if (CoreDataObject == null)
            {
                return;
            }

            // Added addresses are set with an empty name and the section's target status. Removals
            // run after additions, so an entry in both lists would end up removed.
            foreach (var mailBoxAddress in addedEmailAddresses)
            {
                // name is retrieved on submit by the back-end
                CoreDataObject.Permissions.External.Set(string.Empty, mailBoxAddress, invitationStatus);
            }

            foreach (var removedEntry in removedEntries)
            {
                CoreDataObject.Permissions.External.Remove(removedEntry);
            }
        }

        /// <summary>
        /// Overrides <see cref="ExternalPermissionsViewModelBase.OnUnload"/> to unsubscribe events.
        /// </summary>
        public override void OnUnload()
        {
            // These must be detached before base.OnUnload so the handler no longer runs on an
            // unloaded widget.
            ReadonlyAggregator.ValueChanged -= OnReadonlyEnabledChanged;
            EnabledAggregator.ValueChanged -= OnReadonlyEnabledChanged;

            base.OnUnload();
        }
    }
}
