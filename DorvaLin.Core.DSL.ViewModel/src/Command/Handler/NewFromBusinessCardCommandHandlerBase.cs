/*
 * Base for commands that create records from a scanned business card. Execute works in two ways:
 * without a VCard in the parameters it opens the external card scanner, passing this command's
 * definition id, or, if no suitable scanner is installed, shows a dialog whose install action
 * opens the store entry; with a VCard present it hands the card and the scanner parameters to
 * ProcessScannedBusinessCard, which subclasses implement. Whether the command is offered depends
 * on a feature flag, the form's context and whether the resolved object type may be created.
 */
using System.Windows.Input;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.VCard;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Storage.Common;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
  public abstract class NewFromBusinessCardCommandHandlerBase : CommandHandler<BusinessCardCommandParameters>
  {
    protected readonly IObjectTypeDefinitionRepository ObjectTypeDefinitionRepository;
    private readonly IFeatureSet _featureSet;
    private readonly IWindowManager _windowManager;
    private readonly ICardScannerOpeningService _cardScannerOpeningService;
    /// <summary>
    /// The lead subclass uses this helper to correct card values and to link the card image to the
    /// saved record.
    /// </summary>
    protected readonly ICreateAddressFromVCardHelper CreateAddressFromVCardHelper;

    private bool IsSuitableCardScannerVersionInstalled
    {
      get { return _cardScannerOpeningService.IsCardScannerInstalled; }
    }

    private ICommand OpenCardScannerInStoreCommand
    {
      // A new SimpleCommand is built on every read; it calls the service's store-opening method
      // when the dialog's install action fires.
      get { return new SimpleCommand(_cardScannerOpeningService.OpenCardScannerInStore); }
    }

    protected NewFromBusinessCardCommandHandlerBase(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IFeatureSet featureSet, IWindowManager windowManager, ICardScannerOpeningService cardScannerOpeningService, ICreateAddressFromVCardHelper createAddressFromVCardHelper)
    {
      ObjectTypeDefinitionRepository = objectTypeDefinitionRepository;
      _featureSet = featureSet;
      _windowManager = windowManager;
      _cardScannerOpeningService = cardScannerOpeningService;
      CreateAddressFromVCardHelper = createAddressFromVCardHelper;
    }

    protected override bool IsExecutable(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
    {
      // Never executable when the card scanner feature is off or the primary context item is a
      // favorite mass-data item. Expects sourceForm and its Context to be non-null.
      if (!_featureSet.OpenCardScannerFromApp.IsAvailable || sourceForm.Context.Primary is FavoriteMassDataContextItem)
        return false;
      ObjectType objectType = GetObjectType(sourceForm);
      if (objectType == null)
        return false;
      // The result is the CanCreate flag of the definition resolved for the object type.
      bool canCreate = ObjectTypeDefinitionRepository.ResolveByObjectType(objectType).CanCreate;
      return canCreate;
    }

    protected virtual ObjectType GetObjectType(IFormViewModel sourceForm)
    {
      // A root widget that defines a main object type wins; otherwise the primary context item's
      // type is used, and a null anywhere along the way yields null, which IsExecutable treats as
      // not executable.
      var mainObjectTypeDefiningWidget = sourceForm?.RootWidget as IMainObjectTypeDefiningWidgetViewModel;
      if (mainObjectTypeDefiningWidget != null && mainObjectTypeDefiningWidget.MainObjectType != null)
        return mainObjectTypeDefiningWidget.MainObjectType;
      return (sourceForm?.Context?.Primary as IMassDataContextItemWithObjectType)?.ObjectType;
    }

    protected override void Execute(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
    {
      // Parameters without a VCard mean no card has been scanned yet.
      if (Parameters?.VCard == null)
        CallCardScanner(sourceForm);
      else
        ProcessScannedBusinessCard(Parameters.VCard, Parameters.Parameters);
    }

    private void CallCardScanner(IFormViewModel sourceForm)
    {
      // An installed scanner is opened directly; otherwise the user gets an install prompt whose
      // negative action carries no command.
      if (IsSuitableCardScannerVersionInstalled)
      {
        OpenCardScanner(sourceForm);
        return;
      }
      DialogViewModel dialog = DialogBuilder.CreateDialog(Strings.OpenCardScannerDialogTitle, Strings.OpenCardScannerDialogText)
        .WithPositiveAction(Strings.OpenCardScannerDialogInstall, OpenCardScannerInStoreCommand)
        .WithNegativeAction(Strings.OpenCardScannerDialogNotNow)
        .Build();
      _windowManager.ShowDialog(dialog);
    }

    protected virtual void OpenCardScanner(IFormViewModel sourceForm)
    {
      // Passes this command's definition id in the opening parameters.
      _cardScannerOpeningService.OpenCardScanner(new CardScannerOpeningParameters { Command = Definition.Id });
    }

    protected override BusinessCardCommandParameters CreateDefaultParameters()
    {
      // Empty parameters carry no VCard, so Execute takes the scanner path with them.
      return new BusinessCardCommandParameters();
    }

    protected abstract void ProcessScannedBusinessCard(VCard.VCard vCard, CardScannerOpeningParameters parameters);
  }
}
