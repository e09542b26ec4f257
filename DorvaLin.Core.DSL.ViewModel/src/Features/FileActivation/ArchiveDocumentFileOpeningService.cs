/*
 * Decides what to do when a file is opened whose name matches a file in a local document checkout
 * folder. It gathers the GUIDs of matching checked-out documents, then, depending on connectivity,
 * how many documents match and which registered hooks cover them, either declines, shows a dialog,
 * passes the file to a hook, or navigates to the document with a check-in action. Hooks live in a
 * shared list that RegisterHook adds to and the returned disposable removes from. In every dialog,
 * Cancel (Negative) yields Handled true, while the neutral create-new choice yields Handled false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Storage;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.DSL.ViewModel.Widget.Document;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout.Dialog;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Features.FileActivation
{
    public class ArchiveDocumentFileOpeningService: IArchiveDocumentFileOpeningService
    {
        /// <summary>
        /// Kept in registration order; several hooks may carry the same GUID and then form one
        /// group in HandleAsync.
        /// </summary>
        private readonly List<IArchiveDocumentFileOpeningHook> _hooks = new List<IArchiveDocumentFileOpeningHook>();

        private readonly ISession _session;
        private readonly IDialogManager _dialogManager;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly INavigationHelper _navigationHelper;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

        public ArchiveDocumentFileOpeningService(
            ISession session, 
            IDialogManager dialogManager,
            IDeviceInfoProvider deviceInfoProvider,
            IDataObjectRepository dataObjectRepository,
            INavigationHelper navigationHelper,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository)
        {
            _session = session;
            _dialogManager = dialogManager;
            _deviceInfoProvider = deviceInfoProvider;
            _dataObjectRepository = dataObjectRepository;
            _navigationHelper = navigationHelper;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
        }

        public async Task<ArchiveDocumentFileOpeningResult> HandleAsync(ICrossPlatformFile file)
        {
            // An empty set means the file is unrelated to any checkout, so the caller gets Handled
            // false and goes on with its normal opening.
            var checkedOutDocumentGuids = await GetCheckedOutDocumentsAsync(file.Name);
            if (!checkedOutDocumentGuids.Any())
            {
                return new ArchiveDocumentFileOpeningResult { Handled = false };
            }

            if (!_deviceInfoProvider.ConnectionToTheServerAvailable)
            {
                // This dialog gets no positive Save action, so offline the user can only choose
                // create-new (Handled false) or cancel (Handled true).
                var dialogResult = await ShowDialogAsync(Strings.DocumentEditingSaveChangesOfflineDialogMessage);
                return new ArchiveDocumentFileOpeningResult { Handled = dialogResult == DialogResult.Negative };
            }

            // Hooks whose GUID is not among the checked-out documents are ignored; grouping by
            // GUID counts how many distinct documents have hooks.
            var handlers = _hooks.Where(hook => checkedOutDocumentGuids.Contains(hook.Guid));
            var groups = handlers.GroupBy(hook => hook.Guid).ToArray();

            // Exactly one document has hooks: after the user confirms Save, its hooks run in turn,
            // prioritized first, because descending order on a bool puts true before false. If
            // none reports Handled, control falls through to the generic path below.
            if (groups.Length == 1)
            {
                var result = await ShowDialogAsync(Strings.DocumentEditingSaveChangesDialogMessage, builder =>
                    builder.WithPositiveAction(Strings.DocumentEditingSaveChangesDialogSaveChangesButton)
                );

                if (result != DialogResult.Positive)
                {
                    return new ArchiveDocumentFileOpeningResult { Handled = result == DialogResult.Negative };
                }

                var group = groups[0];

                var prioritizedHandlers = group.OrderByDescending(hook => hook.Prioritized);

                foreach (var handler in prioritizedHandlers)
                {
                    var handlerResult = await handler.HandleAsync(file);
                    if (handlerResult.Handled)
                    {
                        return handlerResult;
                    }
                }
            }
            else if (groups.Length > 1)
            {
                // Several documents have hooks, so only prioritized hooks across all groups are
                // considered, and the save flow goes on only when TryGetSingle yields one of them.
                var prioritizedHandlers = groups.SelectMany(group => group.Where(hook => hook.Prioritized));

                if (prioritizedHandlers.TryGetSingle(out IArchiveDocumentFileOpeningHook handler))
                {
                    var result = await ShowDialogAsync(Strings.DocumentEditingSaveChangesDialogMessage, builder =>
                        builder.WithPositiveAction(Strings.DocumentEditingSaveChangesDialogSaveChangesButton)
                    );

                    if (result != DialogResult.Positive)
                    {
                        return new ArchiveDocumentFileOpeningResult { Handled = result == DialogResult.Negative };
                    }

                    var handlerResult = await handler.HandleAsync(file);
                    if (handlerResult.Handled)
                    {
                        return handlerResult;
                    }
                }
                else
                {
                    // No single prioritized hook can be chosen, so the user is told that several
                    // targets match.
                    var result = await ShowDialogAsync(Strings.DocumentEditingSaveChangesMultipleTargetsDialogMessage);
                    return new ArchiveDocumentFileOpeningResult { Handled = result == DialogResult.Negative };
                }
            }

            // Reached when no hook exists or none handled the file. With more than one matching
            // document, there is no way to choose which one to check in.
            if (checkedOutDocumentGuids.Count > 1)
            {
                var result = await ShowDialogAsync(Strings.DocumentEditingSaveChangesMultipleTargetsDialogMessage);
                return new ArchiveDocumentFileOpeningResult { Handled = result == DialogResult.Negative };
            }

            var syncDocumentResult = await ShowDialogAsync(Strings.DocumentEditingSaveChangesDialogMessage, builder =>
                builder.WithPositiveAction(Strings.DocumentEditingSaveChangesDialogSaveChangesButton)
            );

            if (syncDocumentResult != DialogResult.Positive)
            {
                return new ArchiveDocumentFileOpeningResult { Handled = syncDocumentResult == DialogResult.Negative };
            }

            // Exactly one GUID remains here, so FirstOrDefault returns that document.
            var navigationResult = await NavigateToDocumentAsync(checkedOutDocumentGuids.FirstOrDefault(), file);
            return new ArchiveDocumentFileOpeningResult { Handled = navigationResult };
        }

        /// <summary>
        /// Lists the subfolders of DocumentCheckout and skips those whose name does not parse as a
        /// GUID. A document counts as checked out for this file when its folder holds a file with
        /// the same name; for example, two GUID folders that both contain report.docx give a set of
        /// two.
        /// </summary>
        private async Task<HashSet<GUID>> GetCheckedOutDocumentsAsync(string filename)
        {
            var checkedOutDocumentGuids = new HashSet<GUID>();
            var folders = await _session.DataFolder.GetSubFolder("DocumentCheckout").GetFoldersAsync();
            foreach (var folder in folders)
            {
                if (!GUID.TryParse(folder.Name, out var guid))
                {
                    continue;
                }

                if (await folder.GetFile(filename).ExistsAsync())
                {
                    checkedOutDocumentGuids.Add(guid);
                }
            }

            return checkedOutDocumentGuids;
        }

        private async Task<bool> NavigateToDocumentAsync(GUID guid, ICrossPlatformFile file)
        {
            // Without the Document object type, the document cannot be loaded, so navigation
            // reports failure.
            if (!_objectTypeDefinitionRepository.TryGetObjectType(ObjectTypeNames.Document, out var documentType))
            {
                return false;
            }

            try
            {
                var documentFileInfo = await _dataObjectRepository.GetAsync(documentType, guid);
                // Opens the document with a CheckIn action carrying the opened file, so that it
                // can be checked in there.
                _navigationHelper.NavigateTo(documentFileInfo, null, new DocumentActionGroupParameter(DocumentAction.CheckIn, file));
                return true;
            }
            catch
            {
                return false;
            }
        }

        private Task<DialogResult> ShowDialogAsync(string message, Func<DialogBuilder, DialogBuilder> configurationFunc = null)
        {
            // Every dialog gets the create-new and cancel actions; the optional configurationFunc
            // runs afterwards and can add the Save action on top of them.
            var builder = DialogBuilder.CreateDialog(Strings.DialogHintTitle, message);

            builder = builder
                .WithNeutralAction(Strings.DocumentEditingSaveChangesDialogCreateNewButon)
                .WithNegativeAction(Strings.DialogCancel);

            if (configurationFunc != null)
            {
                builder = configurationFunc(builder);
            }

            return _dialogManager.ShowDialogAsync(builder.Build());
        }

        /// <summary>
        /// The hook is appended to the shared list. Disposing the returned object removes it, so it
        /// no longer takes part in later HandleAsync calls.
        /// </summary>
        public IDisposable RegisterHook(IArchiveDocumentFileOpeningHook hook)
        {
            _hooks.Add(hook);
            return new ArchiveDocumentFileOpeningHookRegistration(() => _hooks.Remove(hook));
        }

        /// <summary>
        /// Wraps the removal delegate so that RegisterHook callers can unregister through
        /// IDisposable.
        /// </summary>
        private class ArchiveDocumentFileOpeningHookRegistration : IDisposable
        {
            private readonly Action _unregisterAction;

            public ArchiveDocumentFileOpeningHookRegistration(Action unregisterAction)
            {
                this._unregisterAction = unregisterAction;
            }

            public void Dispose()
            {
                _unregisterAction();
            }
        }
    }
}
