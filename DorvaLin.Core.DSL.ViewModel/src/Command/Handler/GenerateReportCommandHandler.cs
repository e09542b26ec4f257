/*
 * Lists the report templates available for the current form's source object, lets the user pick
 * one from a popup, and then generates and opens the chosen report. ExecuteAsync fetches the
 * templates from the backend and passes them to ShowReportTemplateSelectorAsync, which shows
 * either a "no template" dialog or a sorted list of buttons. Each button's command runs
 * OpenReportTemplateAsync, which shows a cancelable progress popup while GenerateAndOpenReport
 * requests the content and branches on its runtime type. The CancellationTokenSource field is
 * shared state: GenerateReportAsync replaces it on each run, and CancelReportGeneration cancels
 * and clears it.
 */
using VelreRa.Extensions;
using VelreRa.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Command;
using DorvaLin.Core.Framework.Widget.Header;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Layout.Popup;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.DSL.ViewModel.Service.ErrorHandling;
using DorvaLin.Core.DSL.ViewModel.Service.Report;
using DorvaLin.Core.DSL.ViewModel.Service.Report.Content;
using DorvaLin.Core.DSL.ViewModel.Widget.Header;
using DorvaLin.Core.DSL.ViewModel.Widget.Report;
using DorvaLin.Core.Base.Resource.Strings;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
  [HandlerForCommand("smartdesign.reportcommand.open_report_templates")]
  public class GenerateReportCommandHandler
    : CommandHandler
  {
    private static readonly ILogger Logger = LogManager.Get<GenerateReportCommandHandler>();

    private readonly IPopupViewModelFactory _popupViewModelFactory;
    private readonly IBackend _backend;
    private readonly ISystemServices _systemServices;
    private readonly IWindowManager _windowManager;
    private readonly IReportService _reportService;
    private readonly IObjectTypeTracker _objectTypeTracker;
    private readonly IGeneralExceptionHandler _generalExceptionHandler;
    private readonly INavigationService _navigationService;
    private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
    private readonly IFieldResolverService _fieldResolverService;
    private readonly ICoreDataObjectFactory _coreDataObjectFactory;
    private readonly INavigationHelper _navigationHelper;

    /// <summary>
    /// Each read creates a new SimpleCommand, and every one of them calls the same
    /// CancelReportGeneration.
    /// </summary>
    internal ICommand CancelReportGenerationCommand => new SimpleCommand(CancelReportGeneration);
    /// <summary>
    /// Holds the source for the generation started most recently. It is null before any run and
    /// after a cancel, and it stays set once a run completes normally.
    /// </summary>
    internal CancellationTokenSource CancellationTokenSource = null;

    public GenerateReportCommandHandler(
      IPopupViewModelFactory popupViewModelFactory,
      IBackend backend,
      ISystemServices systemServices,
      IWindowManager windowManager,
      IReportService reportService,
      IObjectTypeTracker objectTypeTracker,
      IGeneralExceptionHandler generalExceptionHandler,
      INavigationService navigationService,
      IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
      IFieldResolverService fieldResolverService,
      ICoreDataObjectFactory coreDataObjectFactory,
      INavigationHelper navigationHelper)
    {
      _popupViewModelFactory = popupViewModelFactory;
      _backend = backend;
      _systemServices = systemServices;
      _windowManager = windowManager;
      _reportService = reportService;
      _objectTypeTracker = objectTypeTracker;
      _generalExceptionHandler = generalExceptionHandler;
      _navigationService = navigationService;
      _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
      _fieldResolverService = fieldResolverService;
      _coreDataObjectFactory = coreDataObjectFactory;
      _navigationHelper = navigationHelper;
    }

    public override CommandCanExecuteState CanExecute()
    {
      // When SourceForm is null, the null-conditional makes the Mode test false, so only the
      // source-object check decides the result.
      if (ExecutionContext.SourceForm?.Mode == FormState.Edit || !ExecutionContext.TryGetSourceObject(out ICoreDataObject dataObject) || dataObject == null)
      {
        return CommandCanExecuteState.NotExecutable;
      }

      return CommandCanExecuteState.Executable;
    }

    public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default(CancellationToken))
    {
      // The source object is checked again here, and its absence gives Failure instead of an
      // exception.
      if (!ExecutionContext.TryGetSourceObject(out ICoreDataObject coreDataObject) || coreDataObject == null)
      {
        return CommandResult.Failure;
      }

      ReportTemplateList reportTemplateList;

      try
      {
        // Templates are looked up by the object's type name, not by the object itself.
        reportTemplateList = await _backend.GetReportTemplates(coreDataObject.ObjectTypeName);
      }
      catch (TaskCanceledException)
      {
        //Silently ignore task cancellation
        return CommandResult.Failure;
      }
      catch (BackendException backendException)
      {
        // Backend errors are passed to the general handler before returning Failure. Exception
        // types other than these two propagate to the caller.
        _generalExceptionHandler.HandleOnAction(backendException);
        return CommandResult.Failure;
      }

      // Success means only that the selector was shown. The report is generated later, when a
      // button is clicked, so generation errors never reach this result.
      await ShowReportTemplateSelectorAsync(coreDataObject, reportTemplateList);
      return CommandResult.Success;
    }

    private async Task ShowReportTemplateSelectorAsync(
      ICoreDataObject coreDataObject,
      ReportTemplateList reportTemplateList)
    {
      // The title falls back to an empty string when there is no definition or no label.
      var dialogTitle = Definition?.Label ?? "";
      if (reportTemplateList.Count <= 0)
      {
        var message = Strings.GenerateReportNoTemplateMessage;
        await _windowManager.ShowDialogAsync(dialogTitle, message);
      }
      else
      {
        // Sorts the list in place by keyword, using the current culture and ignoring case, so
        // "invoice" and "Invoice" compare as equal.
        reportTemplateList.Sort(CompareReportTemplates);
        CommandListViewModel commandListViewModel = CreateReportCommandList(coreDataObject, reportTemplateList);
        var reportPopup = _popupViewModelFactory.CreateFromWidget(commandListViewModel, null, dialogTitle,
          new DialogPopupButton[] { new DialogPopupCloseButton() });
        _windowManager.ShowPopup(reportPopup);
      }
    }

    private int CompareReportTemplates(ReportTemplate left, ReportTemplate right)
    {
      return StringComparer.CurrentCultureIgnoreCase.Compare(left.KeyWord, right.KeyWord);
    }

    private CommandListViewModel CreateReportCommandList(
      ICoreDataObject coreDataObject,
      ReportTemplateList reportTemplateList)
    {
      // The GUID is read once and captured by every button's closure, so all buttons target the
      // same object.
      GUID dataObjectGuid = coreDataObject.GGUID;
      // ToList builds and initializes every button once. The Where that follows stays deferred, so
      // Visibility is checked each time the sequence is enumerated.
      IEnumerable<ICommandItem> commandItems = reportTemplateList
        .Select(reportTemplate => CreateCommandItem(reportTemplate.KeyWord, dataObjectGuid, reportTemplate.Guid))
        .ToList()
        .Where(commandItem => commandItem.Visibility);

      return new CommandListViewModel(commandItems);
    }

    private ICommandItem CreateCommandItem(string caption, GUID dataObjectGuid, GUID templateGuid)
    {
      // The async command captures the caption and both GUIDs, so a click always generates from
      // that template for that object.
      CustomToolbarButtonViewModel commandViewModel = new CustomToolbarButtonViewModel(caption,
        new AsyncCommand(async () => { await OpenReportTemplateAsync(caption, dataObjectGuid, templateGuid); }));

      // Binds the button to the source form of the current execution context.
      commandViewModel.Initialize(null, ExecutionContext.SourceForm);

      return commandViewModel;
    }

    private async Task OpenReportTemplateAsync(string caption, GUID dataObjectGuid, GUID templateGuid)
    {
      // The popup's cancel action calls CancelReportGeneration, which cancels the token passed in
      // GenerateReportAsync.
      ProgressPopup progressPopup = ProgressPopupBuilder
        .CreateWithCaption(Strings.ReportGeneratingDialogTitle)
        .MakeCancelable(CancelReportGeneration)
        .Build(_popupViewModelFactory, _windowManager);

      // The popup is shown before the await, so it stays visible for the whole generation.
      progressPopup.Show();

      try
      {
        await GenerateAndOpenReport(caption, dataObjectGuid, templateGuid);
      }
      catch (Exception error)
      {
        // Any exception thrown while generating or opening is logged here and shown as a generic
        // error dialog, including the "No archive documents created" exception thrown below.
        Logger.Error("Failed generating report", error);
        _windowManager.ShowDialog(Strings.ErrorTitle, Strings.GenerateReportErrorMessage);
      }
      finally
      {
        // The finally block closes the popup on success and on failure alike.
        progressPopup.Close();
      }
    }

    private async Task GenerateAndOpenReport(string caption, GUID dataObjectGuid, GUID templateGuid)
    {
      var content = await GenerateReportAsync(dataObjectGuid, templateGuid);

      // Dispatches on the runtime type of the content. A content type matching no case, or null,
      // falls through with nothing done.
      switch (content)
      {
        case ArchiveDocumentReportContent archiveDocumentReportContent:

          // A null or empty GUID list is turned into an exception, which OpenReportTemplateAsync
          // catches and reports.
          if (archiveDocumentReportContent.DocumentGuids == null || !archiveDocumentReportContent.DocumentGuids.Any())
          {
            throw new Exception("No archive documents created");
          }

          // Document data is flagged as updated before navigating, since new archive documents
          // were created.
          _objectTypeTracker.DataObjectUpdated(ObjectTypeNames.Document);

          await NavigateToArchiveDocumentsAsync(archiveDocumentReportContent.DocumentGuids);
          break;

        case JsonReportContent _:
        case PartialJsonReportContent _:
          // Both JSON content kinds are passed whole as a form parameter to the report-opening
          // intent, with the template caption as the form title.
          var navigationOptions = new NavigationOptions()
            .WithFormParameters(formParameters =>
            {
              formParameters.WithParameter(new ReportFormParameter(content));
              formParameters.WithParameter(new TitleFormParameter(caption));
            });

          _navigationService.Navigate(ExecutionContext.SourceForm,
            new IntentProperty("dorvalin.report.OpenReport"), navigationOptions);
          break;

        case UrlReportContent urlReportContent:
          // A null Uri is skipped silently, without an error dialog.
          if (urlReportContent.Uri != null)
          {
            _systemServices.OpenUrl(urlReportContent.Uri.AbsoluteUri);
          }
          break;

        case FileReportContent fileReportContent:
          _objectTypeTracker.DataObjectUpdated(ObjectTypeNames.Document);
          // The reload and the file launch are both started without being awaited. Any fault that
          // occurs after they start does not reach the catch in OpenReportTemplateAsync.
          _windowManager.ReloadAsync().Forget();
          _systemServices.LaunchFileAsync(fileReportContent.ReportFile).Forget();
          break;
      }
    }

    private async Task NavigateToArchiveDocumentsAsync(IEnumerable<GUID> guids)
    {
      var massData = await GetArchiveDocumentListAsync(guids);

      // A null result, meaning no Document type definition was found, skips navigation without an
      // error.
      if (massData != null)
      {
        _navigationHelper.NavigateToMassData(massData, ExecutionContext.SourceForm);
      }
    }

    private async Task<ICoreMassData> GetArchiveDocumentListAsync(IEnumerable<GUID> guids)
    {
      if (_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.Document, out IObjectTypeDefinition objectTypeDefinition))
      {
        var fields = _fieldResolverService.ResolveFieldsForList(objectTypeDefinition.ObjectType);

        // Selects only the documents whose Gguid is among the created GUIDs, across every team the
        // user can access.
        Query query = new Query
        {
          Filter = new GuidsComparisonFilter(FieldNames.Gguid, ComparisonOperator.In, guids),
          TeamFilter = TeamFilter.CreateAllAccessible(objectTypeDefinition.ObjectType.Name)
        };

        DataObjectList documentList = await _backend.GetDataObjectList(objectTypeDefinition.ObjectType.Name,
          query, "", null, fields: fields);

        // The list is wrapped as mass data of the Document object type for NavigateToMassData.
        return _coreDataObjectFactory.CreateCoreMassData(documentList, objectTypeDefinition.ObjectType);
      }
      return null;
    }

    private async Task<ReportContent> GenerateReportAsync(GUID dataObjectGuid, GUID templateGuid)
    {
      // A fresh source is created for each run, so an earlier cancellation cannot affect this one.
      // CancelReportGeneration always targets whichever source is current.
      CancellationTokenSource = new CancellationTokenSource();
      return await _reportService.GetTemplatedReportAsync(dataObjectGuid, templateGuid, CancellationTokenSource.Token);
    }

    private void CancelReportGeneration()
    {
      // The null-conditional makes a cancel do nothing when nothing has started. Clearing the
      // field afterwards means a second cancel also does nothing.
      CancellationTokenSource?.Cancel();
      CancellationTokenSource = null;
    }
  }
}
