/*
 * Handles the linked per-diem expenses command on the Gw backend by specializing the
 * linked-expenses base class with the per-diem feature and the id of the plain new-per-diem
 * command. Every other dependency is forwarded unchanged to the base constructor, so this class
 * contributes only those two values.
 */
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Data.Linking;
using LorleRix.Backend;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.NewLinked
{
    /// <summary>
    /// Bound to the linked per-diem command id and to the Gw backend; its sibling handlers for lump
    /// sums and travel follow the same shape with different ids.
    /// </summary>
    [HandlerForCommand("smartdesign.expenses.new_linked_perdiemexpenses", Backend = XrmBackend.Gw)]
    public sealed class NewLinkedExpensesPerDiemCommandHandlerGw : NewLinkedExpensesCommandHandlerBase
    {
        protected override IFeature Feature { get; }
        protected override string NewCommandId => "smartdesign.expenses.new_perdiemexpenses";

        public NewLinkedExpensesPerDiemCommandHandlerGw(
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IAvailabilitySet availabilitySet,
            IWindowManager windowManager,
            IDataObjectRepository dataObjectRepository,
            ICommandHandlerFactory commandHandlerFactory,
            IFeatureSet featureSet)
            : base(
                objectTypeDefinitionRepository,
                availabilitySet,
                windowManager,
                dataObjectRepository,
                commandHandlerFactory)
        {
            // Picks the per-diem feature from the feature set once at construction; the set itself
            // is not stored.
            Feature = featureSet.ExpensesSpecialTypesPerDiem;
        }
    }
}
