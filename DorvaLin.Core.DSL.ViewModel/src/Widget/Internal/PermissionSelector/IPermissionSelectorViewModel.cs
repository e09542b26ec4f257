/*
 * Declares two permission selector contracts whose members overlap: the full item list, the
 * selected subset, the access right and a rule that at least one item must be selected. The base
 * contract also has lifecycle calls (Initialize, ApplyContext and OnUnload) and a handler for
 * selection changes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Context;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.PermissionSelector
{
    public interface IPermissionSelectorViewModel
    {
        List<PermissionSelectorItemViewModel> FullList { get; }
        bool NeedAtLeastOneSelected { get; }
        List<PermissionSelectorItemViewModel> SelectedItems { get; }
        IEnumerable<GUID> PermissionsToHaveAtLeastOneOf { get; }
        Permission.Right Right { get; }
        /// <summary>
        /// Enable and Disable act on a given set of items, not on one item at a time.
        /// </summary>
        void Enable(IEnumerable<PermissionSelectorItemViewModel> selectedItems);
        void Disable(IEnumerable<PermissionSelectorItemViewModel> selectedItems);
    }

    /// <summary>
    /// Provides logic for the permission-selector on the creation (and later on appointment-edit-page)
    /// </summary>
    public interface IPermissionSelectorViewModelBase
    {
        List<PermissionSelectorItemViewModel> FullList { get; }
        bool NeedAtLeastOneSelected { get; }
        IEnumerable<GUID> PermissionsToHaveAtLeastOneOf { get; }
        Permission.Right Right { get; }
        List<PermissionSelectorItemViewModel> SelectedItems { get; }
        Task ApplyContext(IContext context);
        void Disable(IEnumerable<PermissionSelectorItemViewModel> selectedItems);
        void Enable(IEnumerable<PermissionSelectorItemViewModel> selectedItems);
        void Initialize();
        /// <summary>
        /// The signature matches EventHandler&lt;bool&gt;, so this method can be subscribed
        /// directly to a change event that carries a bool.
        /// </summary>
        void OnSelectedChanged(object sender, bool e);
        void OnUnload();
    }
}
