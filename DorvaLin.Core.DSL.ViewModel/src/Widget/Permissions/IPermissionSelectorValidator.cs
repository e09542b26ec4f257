using DorvaLin.Core.DSL.ViewModel.Widget.Internal.PermissionSelector;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
    /// <summary>
    /// Contains logic to validate the permission-selection-page (Selectin users and groups for public or personal appointments)
    /// </summary>
    public interface IPermissionSelectorValidator
    {
        /// <summary>
        /// Takes a viewmodel that contains information like r rights or the (prefill-)guids, that should not be removable
        /// </summary>
        void TakeViewModel<T>(T permissionSelectingViewModel) where T : IPermissionSelectorViewModel;
        /// <summary>
        /// Should be notified if the Organizer or Room-Field changed (Select current user or group)
        /// </summary>
        void OnParticipantSelectionChanged();
        /// <summary>
        /// Should be notified if the Participant- or the Attendees-List- changed
        /// </summary>
        void OnPermissionOwnerSelectionChanged();
        /// <summary>
        /// Disables the additional validation
        /// </summary>
        void DisablePermissionToHaveAtLeastOneOfIfAlone();
    }
}
