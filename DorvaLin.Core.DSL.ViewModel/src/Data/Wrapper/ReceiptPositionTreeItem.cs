/*
 * Receipt tree item whose group flag comes from comparing its product GUID with one fixed value.
 * Its group GUID is the ParentGuid that ReceiptPositionTree assigns from the dotted position
 * number.
 */
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Wrapper
{
	public class ReceiptPositionTreeItem : PositionTreeItem
	{
		public ReceiptPositionTreeItem(IDependentCoreDataObject dependentCoreDataObject) : base(dependentCoreDataObject)
		{
		}

		public override bool IsGroup => DependentCoreDataObject[FieldNames.Receipt.ProductGuid].GetValue<string>() == "00000000000000000000000000000001";
		public override string GroupGuid => ParentGuid;
		public string ParentGuid { get; set; }
	}
}
