/*
 * Declares an internal permission item that can be opened, shows an arrow with its own icon,
 * handles taps, and carries left and right action items plus a captioned list of conflicting mass
 * data items with an async selection command.
 */
using System.Collections.Generic;
using System.Windows.Input;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Common.Executable;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Internal.Items
{
    public interface IInternalPermissionExpandableItemViewModel : IInternalPermissionItemViewModel
    {
        bool IsOpenable { get; }

        bool IsOpened { get; }

        bool HasArrow { get; }

        string ArrowIcon { get; }

        ICommand OnTapCommand { get; }

        IReadOnlyList<PermissionActionItemViewModel> LeftActionItems { get; }

        IReadOnlyList<PermissionActionItemViewModel> RightActionItems { get; }

        bool HasConflictingItems { get; }

        string ConflictingItemsCaption { get; }

        IReadOnlyList<MassDataListItemViewModel> ConflictingItems { get; }

        IAsyncCommand<MassDataListItemViewModel> ConflictingItemSelectedCommand { get; }
    }
}
