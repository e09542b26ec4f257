/*
 * Handles the "smartdesign.expenses.new_travelexpenses" command with the shared new-expenses flow
 * of its base, fixed to the travel kind of expense. It adds one gate: the command is executable
 * only while the travel special-type feature is available and the base checks also pass.
 */
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Widget;
using LorleRix.Backend.Interface.Server;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
  /// <summary>
  /// The command id differs from the receipt handler's, while both carry the RequireCloudServer
  /// server constraint.
  /// </summary>
  [HandlerForCommand("smartdesign.expenses.new_travelexpenses", ServerConstraint = ServerConstraint.RequireCloudServer)]
  public class NewExpensesTravelCommandHandler : NewExpensesCommandHandlerBase
  {
    /// <summary>
    /// Selects ExpensesUtil.Type.Travel for the base flow.
    /// </summary>
    protected override ExpensesUtil.Type Type { get; } = ExpensesUtil.Type.Travel;

    public NewExpensesTravelCommandHandler(INavigationService navigationService, ICoreDataObjectFactory coreDataObjectFactory, IDataObjectRepository dataObjectRepository, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IMainThreadDispatcher mainThreadDispatcher, IWindowManager windowManager, IDataObjectInitializerFactory dataObjectInitializerFactory, IAvailabilitySet availabilitySet, IFeatureSet featureSet)
      : base(navigationService, coreDataObjectFactory, dataObjectRepository, objectTypeDefinitionRepository, mainThreadDispatcher, windowManager, dataObjectInitializerFactory, availabilitySet, featureSet)
    {
    }

    protected override bool IsExecutable(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
    {
      // Both conditions must hold; the feature flag is read first, so when it is off the base
      // checks are never evaluated.
      return FeatureSet.ExpensesSpecialTypesTravel.IsAvailable && base.IsExecutable(sourceForm, sourceWidget);
    }
  }
}
