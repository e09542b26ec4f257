/*
 * Two overlapping permission selector contracts. Both expose the full and selected item lists, the
 * permission right, an at-least-one-selected flag with its owner GUID list, and batch Enable and
 * Disable. The first also carries the foreign edit permission level. The second adds Initialize,
 * an asynchronous ApplyContext, a selection-changed handler and OnUnload.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Context;
using LorleRix.DomainEntity;
using DorvaLin.Core.Framework.Data.Permission.Level;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Selector
{
    public interface IPermissionSelectorViewModel
    {
        List<PermissionSelectorItemViewModel> FullList { get; }
        bool NeedAtLeastOneSelected { get; }
        List<PermissionSelectorItemViewModel> SelectedItems { get; }
        IReadOnlyList<GUID> OwnerGuidsToLeaveOneUnselected { get; }

        PermissionRight Right { get; }

        CoreForeignAccessPermissionLevelType ForeignEditPermission { get; }

        /// <summary>
        /// Takes a batch of items, so several entries switch in one call.
        /// </summary>
        void Enable(IEnumerable<PermissionSelectorItemViewModel> selectedItems);
        void Disable(IEnumerable<PermissionSelectorItemViewModel> selectedItems);
    }

    public interface IPermissionSelectorViewModelBase
    {
        List<PermissionSelectorItemViewModel> FullList { get; }
        bool NeedAtLeastOneSelected { get; }
        IReadOnlyList<GUID> OwnerGuidsToLeaveOneUnselected { get; }

        PermissionRight Right { get; }
        List<PermissionSelectorItemViewModel> SelectedItems { get; }

        Task ApplyContext(IContext context);
        void Disable(IEnumerable<PermissionSelectorItemViewModel> selectedItems);
        void Enable(IEnumerable<PermissionSelectorItemViewModel> selectedItems);
        void Initialize();
        /// <summary>
        /// The signature matches EventHandler&lt;bool&gt;, so this method can be attached directly
        /// to an event of that type.
        /// </summary>
        void OnSelectedChanged(object sender, bool e);
        void OnUnload();
    }
}
