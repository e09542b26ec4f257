using System.Collections.ObjectModel;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
    /// <summary>
    /// Has a list of <see cref="PermissionsItemViewModel" />s, that are previously selected
    /// </summary>
    public interface IPermissionListViewModel
    {
        /// <summary>
        /// Previously selected permissions
        /// </summary>
        ObservableCollection<PermissionsItemViewModel> Items { get; set; }
    }
}
