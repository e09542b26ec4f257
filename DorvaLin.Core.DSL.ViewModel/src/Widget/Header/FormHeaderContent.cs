/*
 * Provides overflow content for a form header by flattening the command items of every toolbar
 * child and sorting them. Edit commands come first, then link-with submenus, then everything else.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Framework.Common.Executable;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Header
{
    public class FormHeaderContent : HeaderContent
    {
        private readonly OverflowMenuComparer _overflowMenuComparer = new OverflowMenuComparer();

        public FormHeaderContent(FormHeaderViewModel formHeaderViewModel)
            : base(formHeaderViewModel)
        {
        }

        protected override IEnumerable<ICommandItem> GetOverflowItems()
        {
            // Each toolbar's children are resolved through ResolveCommandItems and nulls are
            // dropped. The query is lazy, so it runs again on every enumeration. OrderBy is
            // stable, so items of equal rank keep their toolbar order.
            return HeaderViewModel.Children.OfType<ToolbarViewModel>()
                .SelectMany(toolbar => toolbar.Children)
                .SelectMany(child => child.ResolveCommandItems())
                .Where(item => item != null)
                .OrderBy(command => command, _overflowMenuComparer);
        }
        private class OverflowMenuComparer : IComparer<ICommandItem>
        {
            public int Compare(ICommandItem left, ICommandItem right)
            {
                return CalculateOrder(left).CompareTo(CalculateOrder(right));
            }

            /// <summary>
            /// Ranks are -2 for edit, -1 for a link submenu and 0 otherwise. For example, [other,
            /// linkWithMenu, edit] sorts to [edit, linkWithMenu, other].
            /// </summary>
            private int CalculateOrder(ICommandItem commandItem)
            {
                if (IsEditCommand(commandItem)) return -2;
                if (IsLinkWithSubmenu(commandItem)) return -1;
                return 0;
            }

            private bool IsEditCommand(ICommandItem commandItem)
            {
                var toolbarCommandButton = commandItem as ToolbarCommandButtonViewModel;

                // Only a ToolbarCommandButtonViewModel counts, and only when its command id is one
                // of the two edit commands.
                return toolbarCommandButton != null && (toolbarCommandButton.CommandId.Equals("smartdesign.base.edit") ||
                       toolbarCommandButton.CommandId.Equals("smartdesign.task.edit_task"));
            }

            private bool IsLinkWithSubmenu(ICommandItem commandItem)
            {
                // A null ContributionPointId gives null from the conditional call, which is not
                // equal to true, so the item ranks as ordinary.
                return commandItem is ToolbarItemListViewModel && ((ToolbarItemListViewModel) commandItem).ContributionPointId?.Equals("linkWithMenu") == true;
            }
        }
    }
}
