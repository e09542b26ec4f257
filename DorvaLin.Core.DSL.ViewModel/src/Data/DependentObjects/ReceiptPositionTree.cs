/*
 * Builds the position tree for receipt positions from their dotted position strings such as "2.3".
 * Each item's group is the object whose position equals its own minus the last segment, siblings
 * are ordered by that last segment, and a change to any position field triggers a rebuild through
 * the change event's deferral.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.DependentObjects;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.DependentObjects
{
    internal class ReceiptPositionTree : PositionTree, IReceiptPositionTree
    {
        public ReceiptPositionTree(ICoreDependentObjects dependentObjects) : base(dependentObjects)
        {
        }

        protected override PositionTreeItem CreateTreeItem(IDependentCoreDataObject dependentCoreDataObject,
            IReadOnlyList<IDependentCoreDataObject> allDependentObjects)
        {
            return new ReceiptPositionTreeItem(dependentCoreDataObject,
                FindGroupGuid(dependentCoreDataObject, allDependentObjects));
        }

        private GUID FindGroupGuid(IDependentCoreDataObject dependentCoreDataObject,
            IReadOnlyList<IDependentCoreDataObject> allDependentObjects)
        {
            // For example, "2.3" gives parent position "2" and the GGUID of the object with
            // exactly that position, while "2", an empty or missing position, or a parent position
            // held by no object give null, so the item has no group.
            string position = dependentCoreDataObject[FieldNames.ReceiptPosition.Position].GetValue<string>();
            if (string.IsNullOrEmpty(position))
            {
                return null;
            }
            int index = position.LastIndexOf('.');
            if (index == -1)
            {
                return null;
            }
            string parentPosition = position.Substring(0, index);
            // Positions are compared ordinally, and the first match wins when several objects
            // share a position.
            var parent = allDependentObjects.FirstOrDefault(dependentObject =>
                string.Equals(dependentObject[FieldNames.ReceiptPosition.Position].GetValue<string>(), parentPosition));
            return parent?.GGUID;
        }

        protected override int CompareItems(IPositionTreeItem leftItem, IPositionTreeItem rightItem)
        {
            return Comparer<int>.Default.Compare(GetPositionInGroup(leftItem), GetPositionInGroup(rightItem));
        }

        private int GetPositionInGroup(IPositionTreeItem item)
        {
            // Only the last dotted segment is compared, so "1.10" sorts after "1.9" numerically; a
            // null position gives 0.
            string currentItemLastPositionChar = item.DependentCoreDataObject[FieldNames.ReceiptPosition.Position]
                .GetValue<string>()?.Split('.').LastOrDefault();
            if (currentItemLastPositionChar == null)
            {
                return 0;
            }
            if (int.TryParse(currentItemLastPositionChar, out int currentItemNumericValue))
            {
                return currentItemNumericValue;
            }
            // A non-numeric segment is turned into its concatenated character codes, so "A"
            // becomes "65" and "AB" becomes "6566"; an empty segment, or a result too long for an
            // int, gives 0.
            currentItemLastPositionChar = string.Concat(currentItemLastPositionChar.ToCharArray().Select(
                positionChar => (int) positionChar)
            );
            return int.TryParse(currentItemLastPositionChar, out currentItemNumericValue)
                ? currentItemNumericValue
                : 0;
        }

        protected override void RegisterToPositionChanges(IDependentCoreDataObject positionCoreDataObject)
        {
            positionCoreDataObject[FieldNames.ReceiptPosition.Position].ValueChanged += OnPositionChanged;
        }

        protected override void UnregisterFromPositionChanges(IDependentCoreDataObject positionCoreDataObject)
        {
            positionCoreDataObject[FieldNames.ReceiptPosition.Position].ValueChanged -= OnPositionChanged;
        }

        private void OnPositionChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            // The rebuild is handed to the event args' deferral rather than run inside the
            // handler.
            eventArgs.ExecuteDeferral(BuildTreeAsync);
        }
    }
}
