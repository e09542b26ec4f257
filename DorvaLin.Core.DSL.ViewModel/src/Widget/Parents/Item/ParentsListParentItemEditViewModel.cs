/*
 * Edit-mode row for a filled parent slot. It does not navigate forward and exposes a remove
 * command that hands the row back to the function supplied by its creator, which performs the
 * actual removal.
 */
using System.Threading.Tasks;
using DorvaLin.Core.DSL.ViewModel.Widget.Parents.Accessor;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Parents.Item
{
    public class ParentsListParentItemEditViewModel : ParentsListParentItemViewModel
    {
        private readonly System.Func<ParentsListParentItemEditViewModel, Task> _removeItemFunc;

        public override bool NavigatesForward => false;

        public ParentsListParentItemEditViewModel(ParentsHierarchyItem hierarchyItem, ICrossImage icon, int indentLevel, System.Func<ParentsListParentItemEditViewModel, Task> removeItemFunc) :
            base(hierarchyItem, icon, indentLevel)
        {
            _removeItemFunc = removeItemFunc;

            // Every edit row is marked removable and gets its command here, at construction.
            RemoveCommand = new AsyncCommand(RemoveAsync);
            IsRemovable = true;
        }

        private async Task RemoveAsync()
        {
            // Passes the row itself, so the owner can reach its hierarchy item and parent.
            await _removeItemFunc(this);
        }
    }
}
