/*
 * Builds receipt position trees whose nesting comes from dotted VoucherPos numbers: an item
 * numbered 2.1 becomes a child of the item numbered 2. Siblings are ordered by the last segment of
 * that number.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.DependentObjects;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Wrapper
{
	internal class ReceiptPositionTree : HierarchicalDependentObjectTree<PositionTreeItem>, IReceiptPositionTree
	{
		public ReceiptPositionTree(ICoreDependentObjects dependentObjects) : base(dependentObjects)
		{
		}

		protected override PositionTreeItem CreateTreeItem(IDependentCoreDataObject dependentCoreDataObject)
		{
			return new ReceiptPositionTreeItem(dependentCoreDataObject);
		}
		
		protected override void AddChildrenToGroups(List<HierarchicalDependentObjectTreeItem> treeItems)
		{
			// Only ReceiptPositionTreeItem entries get a parent. For example, 1.2.3 looks for the
			// item numbered 1.2, and when none exists ParentGuid becomes null.
			foreach (var item in treeItems.OfType<ReceiptPositionTreeItem>())
			{
				var currentPosition = item.DependentCoreDataObject[FieldNames.Receipt.VoucherPos].GetValue<string>();
				if (currentPosition.Contains("."))
				{
					var parentPosition = currentPosition.Substring(0, currentPosition.LastIndexOf('.'));
					item.ParentGuid = treeItems.FirstOrDefault(projectedParentItem => projectedParentItem.DependentCoreDataObject[FieldNames.Receipt.VoucherPos].GetValue<string>() == parentPosition)?.GGUID;
				}
			}

			// Parents are assigned before the base call, which then attaches children by their
			// group GUID.
			base.AddChildrenToGroups(treeItems);
		}

		protected override int CompareItems(PositionTreeItem leftItem, PositionTreeItem rightItem)
		{
			return Comparer<int>.Default.Compare(GetPositionInGroup(leftItem), GetPositionInGroup(rightItem));
		}

		private int GetPositionInGroup(PositionTreeItem item)
		{
			var positionChar = item.DependentCoreDataObject[FieldNames.Receipt.VoucherPos].GetValue<string>().Split('.').LastOrDefault();

			if (positionChar == null) return 0;

			if (int.TryParse(positionChar, out int position)) return position;

			// A non-numeric segment becomes its concatenated character codes, so "a" gives 97 and
			// sorts before "b" at 98. A result too large for int, such as "abcde", falls back to
			// 0.
			positionChar = string.Concat(positionChar.ToCharArray().Select(character => (int) character));

			if (int.TryParse(positionChar, out position)) return position;

			return 0;
		}
	}
}
