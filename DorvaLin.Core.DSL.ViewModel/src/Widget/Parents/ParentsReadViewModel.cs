/*
 * Read-only parents widget that adds an empty-state message and an optional quick-edit popup on
 * top of the shared parents logic in its base. The message child is shown only when a loaded
 * parents collection exists and is empty, and it is refreshed after each context change and each
 * display of parents. Opening quick edit builds a fresh edit list and popup around an object
 * created for editing from the context's data object. Confirming writes the edited parents to that
 * object and saves it through the repository under the form's progress handling, closing the popup
 * on success. Save failures are mapped to error dialogs by backend exception type.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Context;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Handler.PrimaryLink;
using DorvaLin.Core.Framework.Data.Saver;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Storage.OpenSync;
using LorleRix.Backend.Interface.Http.Exception;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Parents
{
    public class ParentsReadViewModel : ParentsViewModelBase
    {
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly IParentsListItemViewModelFactory _parentsListItemViewModelFactory;
        private readonly MessageViewModel _messageViewModel;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly IWindowManager _windowManager;
        private readonly IContextFactory _contextFactory;
        private readonly ICustomContextItemFactory _customContextItemFactory;

        /// <summary>
        /// Both fields are replaced each time the dialog opens, and QuickEditSave and
        /// UpdateDataObject read them, so they always refer to the most recently opened popup.
        /// </summary>
        private ParentsListEditViewModel _quickEditListEditViewModel;
        private PopupViewModel _quickEditListEditViewModelPopup;

        private TranslationProperty EmptyCaption => Strings.ParentsWidgetNoParentText;

        public override bool IsQuickEditIconVisible => IsQuickEditingAvailable();

        /// <summary>
        /// A new command instance is created on each read of this property.
        /// </summary>
        public override ICommand QuickEditIconCommand => new SimpleCommand(OpenParentsViewInDialog);

        public ParentsReadViewModel(IFeatureSet featureSet, 
            MessageViewModel messageViewModel,
            ParentsListReadViewModel parentsListViewModel, 
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IDeviceInfoProvider deviceInfoProvider, 
            IPopupViewModelFactory popupViewModelFactory, 
            IMainThreadDispatcher mainThreadDispatcher,
            IParentsListItemViewModelFactory parentsListItemViewModelFactory,
            ICoreDataObjectFactory coreDataObjectFactory, 
            IDataObjectRepository dataObjectRepository,
            IWindowManager windowManager, 
            IContextFactory contextFactory, 
            ICustomContextItemFactory customContextItemFactory)
            : base(featureSet, parentsListViewModel, objectTypeDefinitionRepository, deviceInfoProvider)
        {
            _messageViewModel = messageViewModel;
            _popupViewModelFactory = popupViewModelFactory;
            _mainThreadDispatcher = mainThreadDispatcher;
            _parentsListItemViewModelFactory = parentsListItemViewModelFactory;
            _coreDataObjectFactory = coreDataObjectFactory;
            _dataObjectRepository = dataObjectRepository;
            _windowManager = windowManager;
            _contextFactory = contextFactory;
            _customContextItemFactory = customContextItemFactory;

            // The message text is set only once, here; later code changes only its visibility.
            _messageViewModel.Message = EmptyCaption;
        }

        public override void Initialize()
        {
            base.Initialize();
            // base.Initialize has already added the parents list and registered the visibility
            // condition before the message child is added.
            AddChildWidget(_messageViewModel);
        }

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);
            
            // This runs after the base has loaded the parents, so the message visibility matches
            // the newly applied context.
            RefreshMessageVisibility();
        }

        protected override bool GetVisibleState()
        {
            // In addition to the base conditions, the widget needs a network connection unless the
            // offline-read feature is available.
            return base.GetVisibleState() && 
                    (DeviceInfoProvider.NetworkConnectionAvailable || FeatureSet.PrimaryLinkWidgetOfflineRead.IsAvailable);
        }

        private PopupViewModel CreateQuickEditPopup()
        {
            // A new edit view model is built for every popup, so changes made in a popup that was
            // closed without saving do not carry over into the next one.
            _quickEditListEditViewModel = new ParentsListEditViewModel(_mainThreadDispatcher,
                _parentsListItemViewModelFactory,
                _popupViewModelFactory,
                _windowManager,
                ObjectTypeDefinitionRepository,
                _dataObjectRepository,
                _contextFactory,
                FeatureSet);

            // The popup gets its own empty context that holds only the editing object under the
            // key "do", so its widgets work on that object rather than on the form's data object.
            IContext parentContext = _contextFactory.CreateEmptyContext();

            var quickEditCoreDataObject = _coreDataObjectFactory.CreateCoreDataObjectForEditing(ContextItem.DataObject);
            var dataObjectContextItem = _customContextItemFactory.CreateDataObjectContextItem(OwnerForm.InAppId, parentContext, quickEditCoreDataObject);
            parentContext.AddContextItem("do", dataObjectContextItem, true);

            // The OK action starts QuickEditSave without awaiting it; the second button closes the
            // popup without saving.
            var buttons = new PopupButtonViewModel[]
            {
                new PopupActionButtonViewModel(Strings.DialogOkButtonText,
                    PopupButtonType.Positive,
                    () => { QuickEditSave(quickEditCoreDataObject).Forget(); },
                    PopupClosingStrategy.ForButtonType),
                new PopupCloseButtonViewModel()
            };

            var popupViewModel = _popupViewModelFactory.CreateFromWidget(_quickEditListEditViewModel, null, Definition.Caption, buttons, parentContext);
            // The edit list starts from the parents currently displayed, and each change it
            // reports is written to the editing object, not to the context's data object.
            _quickEditListEditViewModel.InitializeParents(PrimaryLinkParents, newParents => quickEditCoreDataObject.PrimaryLinks.SetParentsAsync(newParents));

            return popupViewModel;
        }

        private void OpenParentsViewInDialog()
        {
            _quickEditListEditViewModelPopup = CreateQuickEditPopup();
            _quickEditListEditViewModelPopup.AutoWidth = false;
            _windowManager.ShowPopup(_quickEditListEditViewModelPopup);
        }

        private async Task QuickEditSave(ICoreDataObject quickEditCoreDataObject)
        {
            // The edit list's current parents are written to the editing object once more right
            // before the save.
            await quickEditCoreDataObject.PrimaryLinks.SetParentsAsync(_quickEditListEditViewModel.PrimaryLinkParents);
            // The repository update runs inside the popup form's progress handling.
            await _quickEditListEditViewModelPopup.FormContainer.Form.ExecuteWithProgressAsync(() => UpdateDataObject(quickEditCoreDataObject));
        }

        private async Task UpdateDataObject(ICoreDataObject quickEditCoreDataObject)
        {
            try
            {
                // The popup is closed only after the update succeeds; on a SaveException it stays
                // open and an error dialog is shown, while other exceptions propagate.
                await _dataObjectRepository.UpdateAsync(quickEditCoreDataObject);
                
                _quickEditListEditViewModelPopup.Close();
            }
            catch (SaveException e)
            {
                // A server error looks up a message by its code, a missing sync id gets the
                // invalid-local-data text, an HTTP error shows its own display text, and anything
                // else falls back to the generic save-failed text.
                switch (e.InnerBackendException)
                {
                    case InternalServerErrorException internalServerErrorException:
                        ShowErrorMessage(GetMessageFromErrorCode(internalServerErrorException.ExceptionCode));
                        break;
                    case SyncIdNotFoundException _:
                        ShowErrorMessage(Strings.NotificationOfflineDisabledByInvalidLocalData);
                        break;
                    case HttpRequestException httpRequestException:
                        ShowErrorMessage(httpRequestException.ErrorMessageToDisplay);
                        break;
                    default:
                        ShowErrorMessage();
                        break;
                }
            }
        }

        private string GetMessageFromErrorCode(string exceptionCode)
        {
            // For code "42" the key is "ErrorMessageForServerCode_42". An unknown key makes
            // ResourceManager return null, and ShowErrorMessage then replaces it with the generic
            // save-failed text.
            string resourceName = "ErrorMessageForServerCode_" + exceptionCode;
            return ResourceManager.GetString(resourceName, CultureInfo.CurrentUICulture);
        }

        /// <summary>
        /// All three must hold: the definition allows editing, the context's data object is
        /// writable, and there is a network connection or the offline-edit feature. A missing
        /// definition, context item or data object counts as false.
        /// </summary>
        private bool IsQuickEditingAvailable()
          => (Definition?.Editable ?? false) &&
             (ContextItem?.DataObject?.Writable ?? false) &&
             (DeviceInfoProvider.NetworkConnectionAvailable || FeatureSet.PrimaryLinkWidgetOfflineEdit.IsAvailable);

        private void ShowErrorMessage(string message = null)
        {
            if (string.IsNullOrEmpty(message))
            {
                message = Strings.ErrorMessageSaveFailed;
            }

            string title = Strings.ErrorTitle;
            _windowManager.ShowDialog(title, message);
        }

        protected override void DisplayParents(ICorePrimaryLinkParents parents)
        {
            base.DisplayParents(parents);

            RefreshMessageVisibility();
        }

        private void RefreshMessageVisibility()
        {
            // A null collection means no parents were loaded, so the message stays hidden; it
            // shows only for a loaded collection that is empty.
            _messageViewModel.Visibility = PrimaryLinkParents != null && !PrimaryLinkParents.Any();
        }

        /// <summary>
        /// Resolves resource names built at run time against the Strings resources.
        /// </summary>
        private static readonly ResourceManager ResourceManager = new ResourceManager(typeof(Strings));
    }
}
