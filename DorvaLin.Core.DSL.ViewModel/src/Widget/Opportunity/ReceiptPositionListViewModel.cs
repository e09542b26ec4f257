/*
 * Shows the positions of a receipt by reusing the generic position list with receipt-specific
 * definition and position tree types. It fixes the object type name of the positions, skips the
 * list setup step, and takes the total from the receipt's net total field.
 */
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.DSL.ViewModel.Data.DependentObjects;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using LorleRix.DomainEntity;
using DorvaLin.Core.Framework.Widget.Field;
using DorvaLin.Core.DSL.ViewModel.Command;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Opportunity
{
    public class ReceiptPositionListViewModel :
        PositionListViewModel<ReceiptPositionsListDefinition, IReceiptPositionTree>
    {
        /// <summary>
        /// Has no setter or initializer and is never assigned, so it is always false.
        /// </summary>
        public override bool HasAction { get; }
    
        protected override ObjectTypeName ObjectTypeName { get; } = (ObjectTypeName)"BSVOUCHERPOS";

        public ReceiptPositionListViewModel(IMainThreadDispatcher mainThreadDispatcher,
            IDataObjectRepository dataObjectRepository, IReceiptPositionHelper positionHelper, IFeatureSet featureSet,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IFieldWidgetViewModelFactory fieldWidgetViewModelFactory) :
            base(
            mainThreadDispatcher, dataObjectRepository, positionHelper, featureSet, objectTypeDefinitionRepository, fieldWidgetViewModelFactory)
        {
        }

        protected override void SetupList()
        {
        }

        /// <summary>
        /// Reads the total net amount field from the receipt data object held in CoreDataObject.
        /// </summary>
        protected override ICoreField GetTotalAmount() => CoreDataObject[FieldNames.Receipt.TotalNetAmount];
    }
}
