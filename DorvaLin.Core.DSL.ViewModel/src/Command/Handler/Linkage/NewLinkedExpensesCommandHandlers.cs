/*
 * Four sealed handlers for new linked expense records, each marked with its own command id and the
 * SmartDesign server constraint. Each one fixes the ExpensesUtil.Type that
 * NewLinkedExpensesCommandHandlerBase reads, and each passes five dependencies, including the
 * feature set, to that base. The lump-sum, per-diem and travel variants also require their feature
 * flag before the base executability check runs. The receipt variant relies on the base check
 * alone.
 */
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.ViewModel.Data.Linking;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Linkage
{
    [HandlerForCommand("smartdesign.expenses.new_linked_lumpsum", ServerConstraint = LorleRix.Backend.Interface.Server.ServerConstraint.SmartDesign)]
    public sealed class NewLinkedLumpSumExpensesCommandHandler : NewLinkedExpensesCommandHandlerBase
    {
        /// <summary>
        /// The base class reads this value, so this override alone decides that the handler
        /// produces lump-sum expenses.
        /// </summary>
        protected override ExpensesUtil.Type Type
        {
            get { return ExpensesUtil.Type.LumpSum; }
        }

        public NewLinkedLumpSumExpensesCommandHandler(IDataObjectInitializerFactory dataObjectInitializerFactory,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository, ILinkHandler linkHandler, IFeatureSet featureSet,
            IDataObjectRepository dataObjectRepository)
            : base(dataObjectInitializerFactory, objectTypeDefinitionRepository, linkHandler, featureSet, dataObjectRepository)
        {
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so when the lump-sum feature is unavailable the base
        /// check is never evaluated and the command is reported as not executable.
        /// </summary>
        protected override bool IsExecutable(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            return FeatureSet.ExpensesSpecialTypesLumpSum.IsAvailable && base.IsExecutable(sourceForm, sourceWidget);
        }
    }

    /// <summary>
    /// Per-diem variant; it has the same structure as the lump-sum handler but uses a different
    /// type and feature flag.
    /// </summary>
    [HandlerForCommand("smartdesign.expenses.new_linked_perdiemexpenses", ServerConstraint = LorleRix.Backend.Interface.Server.ServerConstraint.SmartDesign)]
    public sealed class NewLinkedExpensesPerDiemCommandHandler : NewLinkedExpensesCommandHandlerBase
    {
        protected override ExpensesUtil.Type Type
        {
            get { return ExpensesUtil.Type.PerDiem; }
        }

        public NewLinkedExpensesPerDiemCommandHandler(IDataObjectInitializerFactory dataObjectInitializerFactory,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository, ILinkHandler linkHandler, IFeatureSet featureSet,
            IDataObjectRepository dataObjectRepository)
            : base(dataObjectInitializerFactory, objectTypeDefinitionRepository, linkHandler, featureSet, dataObjectRepository)
        {
        }

        /// <summary>
        /// Returns false without consulting the base class whenever the per-diem feature is
        /// unavailable.
        /// </summary>
        protected override bool IsExecutable(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            return FeatureSet.ExpensesSpecialTypesPerDiem.IsAvailable && base.IsExecutable(sourceForm, sourceWidget);
        }
    }

    /// <summary>
    /// This handler has no IsExecutable override, so receipt expenses need no feature flag and only
    /// the base class rules apply.
    /// </summary>
    [HandlerForCommand("smartdesign.expenses.new_linked_expenses", ServerConstraint = LorleRix.Backend.Interface.Server.ServerConstraint.SmartDesign)]
    public sealed class NewLinkedReceiptExpensesCommandHandler : NewLinkedExpensesCommandHandlerBase
    {
        protected override ExpensesUtil.Type Type
        {
            get { return ExpensesUtil.Type.Receipt; }
        }

        public NewLinkedReceiptExpensesCommandHandler(IDataObjectInitializerFactory dataObjectInitializerFactory,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository, ILinkHandler linkHandler, IFeatureSet featureSet,
            IDataObjectRepository dataObjectRepository)
            : base(dataObjectInitializerFactory, objectTypeDefinitionRepository, linkHandler, featureSet, dataObjectRepository)
        {
        }
    }

    /// <summary>
    /// Despite the "Receipt" in its name, this handler reports ExpensesUtil.Type.Travel, matching
    /// its travel command id.
    /// </summary>
    [HandlerForCommand("smartdesign.expenses.new_linked_travelexpenses", ServerConstraint = LorleRix.Backend.Interface.Server.ServerConstraint.SmartDesign)]
    public sealed class NewLinkedReceiptTravelCommandHandler : NewLinkedExpensesCommandHandlerBase
    {
        protected override ExpensesUtil.Type Type
        {
            get { return ExpensesUtil.Type.Travel; }
        }

        public NewLinkedReceiptTravelCommandHandler(IDataObjectInitializerFactory dataObjectInitializerFactory,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository, ILinkHandler linkHandler, IFeatureSet featureSet,
            IDataObjectRepository dataObjectRepository)
            : base(dataObjectInitializerFactory, objectTypeDefinitionRepository, linkHandler, featureSet, dataObjectRepository)
        {
        }

        /// <summary>
        /// Gated by the travel feature flag in the same short-circuit way as the other special
        /// types.
        /// </summary>
        protected override bool IsExecutable(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            return FeatureSet.ExpensesSpecialTypesTravel.IsAvailable && base.IsExecutable(sourceForm, sourceWidget);
        }
    }
}
