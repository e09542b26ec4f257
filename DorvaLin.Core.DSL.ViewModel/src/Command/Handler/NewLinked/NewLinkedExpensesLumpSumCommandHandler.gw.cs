/*
 * Handles the linked lump-sum expenses command on the Gw backend by giving the shared
 * linked-expenses base class two values: the lump-sum feature from the feature set and the id of
 * the plain new-lump-sum command. The constructor passes every other dependency straight to the
 * base, and the class adds no behaviour of its own.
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
    /// Registered under the linked lump-sum command id for the Gw backend only; the per-diem and
    /// travel handlers differ from this one only in these ids and the feature.
    /// </summary>
    [HandlerForCommand("smartdesign.expenses.new_linked_lumpsum", Backend = XrmBackend.Gw)]
    public sealed class NewLinkedExpensesLumpSumCommandHandlerGw : NewLinkedExpensesCommandHandlerBase
    {
        protected override IFeature Feature { get; }
        protected override string NewCommandId => "smartdesign.expenses.new_lumpsum";

        public NewLinkedExpensesLumpSumCommandHandlerGw(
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
            // The feature set is used only here, to pick the lump-sum feature once, and is not
            // kept afterwards.
            Feature = featureSet.ExpensesSpecialTypesLumpSum;
        }
    }
}
