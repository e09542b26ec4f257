/*
 * Receipt tree node whose group GUID is fixed at construction and whose optional flag comes from
 * the optional-position field. It counts as a group when its product GUID equals a fixed constant
 * value.
 */
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.DependentObjects
{
    public class ReceiptPositionTreeItem : PositionTreeItem
    {
        public ReceiptPositionTreeItem(IDependentCoreDataObject dependentCoreDataObject, GUID groupGuid)
            : base(dependentCoreDataObject)
        {
            GroupGuid = groupGuid;
        }

        public override bool IsGroup => DependentCoreDataObject[FieldNames.ReceiptPosition.ProductGuid]
                                            .GetValue<GUID>() ==
                                        (GUID) "00000000000000000000000000000001";

        public override GUID GroupGuid { get; }

        protected override ICoreField IsOptionalField =>
            DependentCoreDataObject[FieldNames.ReceiptPosition.OptionalPosition];
    }
}
