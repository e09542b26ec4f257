/*
 * Registers a handler for the "smartdesign.expenses.new_expenses" command that reuses the shared
 * new-expenses flow of its base class and differs only in selecting the receipt kind of expense.
 * All injected services go straight to the base constructor.
 */
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;
using LorleRix.Backend.Interface.Server;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
  /// <summary>
  /// The attribute ties this class to its command id and marks it with the RequireCloudServer
  /// server constraint.
  /// </summary>
  [HandlerForCommand("smartdesign.expenses.new_expenses", ServerConstraint = ServerConstraint.RequireCloudServer)]
  public class NewExpensesReceiptCommandHandler : NewExpensesCommandHandlerBase
  {
    /// <summary>
    /// Overrides the base's Type so the shared flow works with ExpensesUtil.Type.Receipt; the value
    /// is fixed once at construction.
    /// </summary>
    protected override ExpensesUtil.Type Type { get; } = ExpensesUtil.Type.Receipt;

    public NewExpensesReceiptCommandHandler(INavigationService navigationService, ICoreDataObjectFactory coreDataObjectFactory, IDataObjectRepository dataObjectRepository, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IMainThreadDispatcher mainThreadDispatcher, IWindowManager windowManager, IDataObjectInitializerFactory dataObjectInitializerFactory, IAvailabilitySet availabilitySet, IFeatureSet featureSet)
      : base(navigationService, coreDataObjectFactory, dataObjectRepository, objectTypeDefinitionRepository, mainThreadDispatcher, windowManager, dataObjectInitializerFactory, availabilitySet, featureSet)
    {
    }
  }
}
