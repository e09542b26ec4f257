/*
 * Lets the user pick a survey template and creates a new questionnaire record from it, linked to
 * the record the command was invoked on. CanExecute and ExecuteAsync share one
 * CompleteCoreDataObjectCommandTask that resolves that source record. ExecuteAsync checks the
 * server connection, resolves the source, fetches templates from the backend and shows them as a
 * sorted command list in a popup. Each entry's command builds and initializes a questionnaire,
 * copies template fields into it, saves it behind a progress popup and navigates to it. Backend
 * and save failures in that path become dialogs, log entries or calls to the general exception
 * handler.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Icons;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Context;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Layout.Popup;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Service.ErrorHandling;
using DorvaLin.Core.DSL.ViewModel.Widget.Survey;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Hierarchy;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Data.Saver;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Widget.Command;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    /// <summary>
    /// One handler serves both command identifiers, and nothing in its code depends on which one
    /// triggered it.
    /// </summary>
    [HandlerForCommand("garritor.questionaire.open_survey_templates")]
    [HandlerForCommand("garritor.questionaire.menuitem_link_to_new_questionnaire")]
    public class OpenSurveyTemplatesCommandHandler : CommandHandler
    {
        private static readonly ILogger Logger = LogManager.Get<OpenSurveyTemplatesCommandHandler>();
        private readonly INavigationService _navigationService;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IWindowManager _windowManager;
        private readonly IGeneralExceptionHandler _generalExceptionHandler;
        private readonly IImageProviders _imageProviders;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IBackend _backend;
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly IDataObjectInitializerFactory _dataObjectInitializerFactory;
        /// <summary>
        /// Built in the constructor around this handler. CanExecute polls it without waiting and
        /// ExecuteAsync awaits it, so both work from the same resolution of the source record.
        /// </summary>
        private readonly CompleteCoreDataObjectCommandTask _sourceCoreDataObjectCommandTask;

        public OpenSurveyTemplatesCommandHandler(
            INavigationService navigationService,
            ICoreDataObjectFactory coreDataObjectFactory,
            IDataObjectRepository dataObjectRepository,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IWindowManager windowManager,
            IBackend backend,
            IPopupViewModelFactory popupViewModelFactory,
            IDataObjectInitializerFactory dataObjectInitializerFactory,
            IGeneralExceptionHandler generalExceptionHandler,
            IImageProviders imageProviders,
            IDeviceInfoProvider deviceInfoProvider
        )
        {
            _navigationService = navigationService;
            _coreDataObjectFactory = coreDataObjectFactory;
            _dataObjectRepository = dataObjectRepository;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _windowManager = windowManager;
            _backend = backend;
            _popupViewModelFactory = popupViewModelFactory;
            _dataObjectInitializerFactory = dataObjectInitializerFactory;
            _generalExceptionHandler = generalExceptionHandler;
            _imageProviders = imageProviders;
            _deviceInfoProvider = deviceInfoProvider;
            _sourceCoreDataObjectCommandTask = new CompleteCoreDataObjectCommandTask(dataObjectRepository, this);
        }

        /// <summary>
        /// Returns NotExecutable when the source form is in Edit mode or questionnaires cannot be
        /// created. Returns Indeterminate while the source record is unresolved, and Executable
        /// otherwise.
        /// </summary>
        public override CommandCanExecuteState CanExecute()
        {
            // Don't allow to open survey templates inside a new questionnaire
            var isNewQuestionnaire = ExecutionContext.SourceForm?.Mode == FormState.Edit;

            // The || chain short-circuits, so questionnaireDefinition.CanCreate is read only after
            // TryGetObjectTypeDefinition succeeded.
            if (isNewQuestionnaire || !_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.Questionnaire, out var questionnaireDefinition) || !questionnaireDefinition.CanCreate)
                return CommandCanExecuteState.NotExecutable;

            // A missing result gives Indeterminate rather than NotExecutable, because the source
            // record may simply not be resolved yet.
            if (!_sourceCoreDataObjectCommandTask.TryGetResult(out _))
                return CommandCanExecuteState.Indeterminate;

            return CommandCanExecuteState.Executable;
        }

        public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default)
        {
            // Checked first because both the template list and the later save go through the
            // server. This path uses the synchronous ShowDialog.
            if (!_deviceInfoProvider.ConnectionToTheServerAvailable)
            {
                _windowManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageRequireInternetConnection);
                return CommandResult.Failure;
            }

            // Source CDO
            var sourceCoreDataObject = await _sourceCoreDataObjectCommandTask.GetResultAsync();
            // An unresolved source record ends the command with no dialog.
            if (sourceCoreDataObject == null)
            {
                return CommandResult.Failure;
            }

            // SurveyTemplates
            var surveyTemplateList = await GetSurveyTemplatesAsync(sourceCoreDataObject);
            // Null means GetSurveyTemplatesAsync has already reported the problem, either with a
            // dialog or through the general exception handler.
            if (surveyTemplateList == null)
                return CommandResult.Failure;

            await ShowSurveyTemplatesPopUpAsync(sourceCoreDataObject, surveyTemplateList);

            // Success only means the popup was shown. Survey creation runs later, when the user
            // picks an entry, so its outcome never reaches this result.
            return CommandResult.Success;
        }

        private async Task<IDataObjectList> GetSurveyTemplatesAsync(ICoreDataObject sourceCoreDataObject)
        {
            try
            {
                // Templates are requested for the source record's object type name and GGUID.
                return await _backend.GetSurveyTemplates(sourceCoreDataObject.ObjectTypeName, sourceCoreDataObject.GGUID);
            }
            catch (NotFoundException notFoundException)
            {
                // A not-found response counts as "no templates": it is logged as a warning and
                // gets the same dialog as an empty list.
                Logger.Warn("Error on getting survey templates, no templates found on server", notFoundException);
                await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.NoSurveyTemplatesMessage);
                return null;
            }
            catch (BackendException exception)
            {
                Logger.Error("Error on getting survey templates", exception);
                // Other backend errors go to the general handler, then fall through to the null
                // return below.
                _generalExceptionHandler.HandleOnAction(exception);
            }

            return null;
        }

        private async Task ShowSurveyTemplatesPopUpAsync(ICoreDataObject sourceCoreDataObject, IDataObjectList surveyTemplateList)
        {
            // The popup title is the command definition's label, or empty when there is no
            // definition.
            var dialogTitle = Definition?.Label ?? "";

            // An empty list gets the same message as the not-found case and no popup is opened.
            if (!surveyTemplateList.Objects.Any())
            {
                await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.NoSurveyTemplatesMessage);
                return;
            }

            var commandListViewModel = CreateReportCommandList(surveyTemplateList, sourceCoreDataObject);

            // The popup has only a close button. Choosing a template runs that entry's own
            // command, which starts the survey creation.
            var popupViewModel = _popupViewModelFactory.CreateFromWidget(commandListViewModel, contentWidgetDefinition: null, title: dialogTitle, buttons: new[] { new DialogPopupCloseButton() });

            _windowManager.ShowPopup(popupViewModel);
        }

        private CommandListViewModel CreateReportCommandList(IDataObjectList surveyTemplateList, ICoreDataObject sourceCoreDataObject)
        {
            // Each template becomes an item captioned with its KEYWORD field and given an icon for
            // its GWDATAOBJECT field. Items whose Visibility is false are dropped, and the rest
            // are sorted by caption, ignoring case in the current culture, e.g. "beta", "Alpha"
            // becomes "Alpha", "beta".
            return new CommandListViewModel(surveyTemplateList.Objects
                .Select(surveyTemplate => CreateSurveyCommandItem(surveyTemplate.GetField<string>((FieldName)"KEYWORD"), surveyTemplate, sourceCoreDataObject, surveyTemplate.GetField<string>((FieldName)"GWDATAOBJECT"))).Where(commandItem => commandItem.Visibility).OrderBy(commandItem => commandItem.Caption, StringComparer.CurrentCultureIgnoreCase));
        }

        private ICommandItem CreateSurveyCommandItem(string caption, IDataObject templateDataObject, ICoreDataObject sourceCoreDataObject, string gwDataObject)
        {
            // The icon can be null when GetIcon finds no definition for the template's object
            // type.
            var surveyTemplateItemViewModel = new SurveyTemplateItemViewModel(
                ButtonStyle.ICON_AND_CAPTION,
                _imageProviders.GetIconImage(GetIcon(gwDataObject), IconImageOptions.Default),
                new AsyncCommand(async () => await CreateSurveyAsync(sourceCoreDataObject, templateDataObject))
            )
            { Caption = caption };
            // Initialize runs here, before the Where in CreateReportCommandList reads Visibility.
            surveyTemplateItemViewModel.Initialize(null, ExecutionContext.SourceForm);

            return surveyTemplateItemViewModel;
        }

        /// <summary>
        /// Body of each entry's command. It creates the questionnaire, saves it and opens it. Only
        /// BackendException and SaveFailedException are caught here.
        /// </summary>
        private async Task CreateSurveyAsync(ICoreDataObject sourceCoreDataObject, IDataObject templateDataObject)
        {
            try
            {
                var coreDataObject = await CreateSurveyDataObjectAsync(sourceCoreDataObject, templateDataObject);
                // Null arises when the questionnaire object type is unknown, or when the source
                // lacks a PRIMARYLINK hierarchy in the cross-type case.
                if (coreDataObject == null)
                {
                    await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageUnknownError);
                    return;
                }

                // Navigation uses the object returned by the save, not the unsaved one.
                var updatedCoreDataObject = await SaveSurveyDataObjectAsync(coreDataObject);

                OpenSurveyDataObject(updatedCoreDataObject);
            }
            catch (BackendException backendException)
            {
                _generalExceptionHandler.HandleOnAction(backendException);
            }
            catch (SaveFailedException exception)
            {
                // The inner exception is logged when present; LogSavingError also handles a null
                // inner exception.
                LogSavingError(exception.InnerException);

                ShowFailPopUp();
            }
        }

        private void LogSavingError(Exception exception)
        {
            if (exception != null)
                Logger.Error("Survey creation failed.", exception);
            else
                Logger.Error("Survey creation failed.");
        }

        private void ShowFailPopUp()
        {
            _windowManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageSaveFailed);
        }

        // Copying of DataObject for Create.
        private async Task<ICoreDataObject> CreateSurveyDataObjectAsync(ICoreDataObject sourceCoreDataObject, IDataObject templateCoreDataObject)
        {
            // Fills a new questionnaire from the template and the source record. It returns null
            // instead of throwing when the object type or the needed hierarchy is missing.
            if (!_objectTypeDefinitionRepository.TryGetObjectType(ObjectTypeNames.Questionnaire, out var surveyObjectType))
                return null;

            var coreDataObject = _coreDataObjectFactory.CreateNewForEditing(surveyObjectType);

            // Initializers are chosen by the new object's type and the command definition's
            // InAppId.
            var dataObjectInitializers = _dataObjectInitializerFactory.CreateInitializers(coreDataObject.ObjectType, Definition.InAppId);
            var dataObjectInitializationParameters = new DataObjectInitializationParametersBuilder()
                .SetDirectAncestor(_dataObjectRepository, sourceCoreDataObject)
                .Build();
            // Initialization with the source as direct ancestor runs before the template fields
            // are written, so the values set below replace whatever the initializers put in those
            // fields.
            await dataObjectInitializers.InitializeDataObjectAsync(coreDataObject, dataObjectInitializationParameters);

            var gwDataObject = templateCoreDataObject.GetField<string>((FieldName)"GWDATAOBJECT");
            // When the template's GWDATAOBJECT is empty, the field keeps its initialized value.
            if (!string.IsNullOrEmpty(gwDataObject))
                // GWDATAOBJECT
                coreDataObject[(FieldName)"GWDATAOBJECT"].SetValue(gwDataObject);

            // KEYWORDMASTERCOPY
            var surveyTemplateKeyword = templateCoreDataObject.GetField<string>(FieldNames.Keyword);
            if (!string.IsNullOrEmpty(surveyTemplateKeyword))
                coreDataObject[(FieldName)"KEYWORDMASTERCOPY"].SetValue(surveyTemplateKeyword);

            // MASTERCOPYGUID
            coreDataObject[(FieldName)"MASTERCOPYGUID"].SetValue(templateCoreDataObject.GGUID.ToString());

            // GWDataObjectGUID is only used in Customization or in case of creation via "New questionnaire"
            // In case of creating Customization in a Questionnaire: sourceCoreDataObject 
            // is set as GWDataObjectGUID
            var templateDataObjectTypeName = GetTemplateDataObjectTypeName(templateCoreDataObject);
            // Compares the template's mapped type with the source's type. E.g. a "COMPANY"
            // template maps to Address; from an Address source this goes to the else branch, while
            // from a source of another type it searches the PRIMARYLINK parents for an Address.
            if (templateDataObjectTypeName != sourceCoreDataObject.ObjectTypeName)
            {
                // macht sinn nur beim Create Questionnaire
                if (!sourceCoreDataObject.Hierarchies.TryGetHierarchy("PRIMARYLINK",out var primaryLinkHierarchy))
                    return null;

                // Parents can be null, which the null-conditional turns into no match.
                var parents = await primaryLinkHierarchy.GetParentsAsync();
                var primaryLinkParent = parents?.FirstOrDefault(hierarchy => hierarchy.ObjectType.Name == templateDataObjectTypeName);

                // With no parent of the template's type, GWDATAOBJECTGUID stays unset but the
                // object is still returned and saved.
                if (primaryLinkParent != null)
                    coreDataObject[(FieldName)"GWDATAOBJECTGUID"].SetValue(primaryLinkParent.Guid.ToString());
            }
            // In case of creation via "Questionaire" or from within an existing customization
            // GWDataObjectGUID must be set with sourceCoreDataObject GUID
            else
            {
                // The source record itself is linked through its GGUID.
                coreDataObject[(FieldName)"GWDATAOBJECTGUID"].SetValue(sourceCoreDataObject.GGUID.ToString());
            }

            return coreDataObject;
        }

        private ObjectTypeName GetTemplateDataObjectTypeName(IDataObject templateDataObject)
        {
            // COMPANY and CONTACT are matched case-insensitively and both become Address. Any
            // other value, null included, is cast to an ObjectTypeName unchanged.
            var objectTypeName = templateDataObject.GetField<string>((FieldName)"GWDATAOBJECT");

            // Handle special cases for problematic GW Data Objects requiring remapping / transformation: LOGB-21
            if (string.Equals(objectTypeName, "COMPANY", StringComparison.OrdinalIgnoreCase) || string.Equals(objectTypeName, "CONTACT", StringComparison.OrdinalIgnoreCase))
            {
                return ObjectTypeNames.Address;
            }

            return (ObjectTypeName)objectTypeName;
        }

        private async Task<ICoreDataObject> SaveSurveyDataObjectAsync(ICoreDataObject coreDataObject)
        {
            // The progress popup covers only the save. The finally block closes it whether
            // UpdateAsync returns or throws, and the exception still reaches CreateSurveyAsync.
            var progressPopup = ProgressPopupBuilder
                .CreateWithCaption(Strings.SurveyGeneratingDialogTitle)
                .Build(_popupViewModelFactory, _windowManager);
            progressPopup.Show();
            try
            {
                return await _dataObjectRepository.UpdateAsync(coreDataObject);
            }
            finally
            {
                progressPopup.Close();
            }
        }

        private void OpenSurveyDataObject(ICoreDataObject coreDataObject)
        {
            // The new record is both the only list entry and the main item of the exported
            // context.
            var contextItem = new DataObjectWithCustomMassDataContextItem(new[] { coreDataObject}, coreDataObject);

            // Opens the record in View state from the source form. The form parameter asks the
            // record form to open the survey automatically.
            _navigationService.Navigate(ExecutionContext.SourceForm,
                new IntentProperty("garritor.base.OpenRecordWithList", FormState.View),
                new NavigationOptions().WithExportedContext(context => context.ExportMain(contextItem)).WithFormParameters(formParameters =>
                {
                    formParameters.WithParameter(new SurveyRecordFormParameter { OpenSurveyAutomatically = true });
                }));
        }

        /// <summary>
        /// COMPANY and CONTACT use the Address definition with a subtype icon. Every other value is
        /// used directly as an object type name. This switch matches exact case only.
        /// </summary>
        private CrossIcon GetIcon(string gwDataObject)
        {
            switch (gwDataObject)
            {
                case "COMPANY":
                    return GetObjectTypeIcon(ObjectTypeNames.Address, "company");
                case "CONTACT":
                    return GetObjectTypeIcon(ObjectTypeNames.Address, "contactperson");
                default:
                    return GetObjectTypeIcon((ObjectTypeName)gwDataObject);
            }
        }

        private CrossIcon GetObjectTypeIcon(ObjectTypeName objectTypeName, string subType = null)
        {
            // Returns null for unknown types, which leaves the command item without an icon.
            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(objectTypeName, out var objectTypeDefinition))
                return null;

            // Without a subtype the plain record icon is used; otherwise the definition supplies
            // the icon for that subtype.
            if (string.IsNullOrEmpty(subType))
                return objectTypeDefinition.Icons.RecordIcon;

            return objectTypeDefinition.Icons.RecordSubTypeIcon(subType);
        }
    }
}
