using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Data.Permission.Entry;
using DorvaLin.Core.Framework.Data.Permission.Invitation;
using DorvaLin.Core.Framework.Data.Permission.Owner;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.External
{
    /// <summary>
    /// Model for a kind of section in <see cref="ExternalPermissionsEditViewModel"/>.
    /// </summary>
    public class ExternalPermissionsEditSectionViewModel : BaseViewModel
    {
        /// <summary>
        /// The permission entries shown in this section.
        /// </summary>
        private IReadOnlyList<ICoreExternalPermissionEntry> _entries = System.Array.Empty<ICoreExternalPermissionEntry>();

        /// <summary>
        /// Back-field for <see cref="Items"/>.
        /// </summary>
        private IReadOnlyList<string> _items = System.Array.Empty<string>();

        /// <summary>
        /// Back-field for <see cref="Editable"/>.
        /// </summary>
        private bool _editable = true;

        /// <summary>
        /// The action for opening the editor.
        /// </summary>
        private readonly ExternalPermissionOpenEditorAction _openEditorAction;

        /// <summary>
        /// The primary invitation status of this section.
        /// </summary>
        private readonly CorePermissionInvitationStatus _primaryInvitationStatus;

        /// <summary>
        /// The further invitation statuses of this section.
        /// </summary>
        private readonly CorePermissionInvitationStatus[] _furtherInvitationStatuses;

        /// <summary>
        /// The caption of the header.
        /// </summary>
        public string Caption { get; }

        /// <summary>
        /// The items of the currently assigned data object with the invitation status of this section.
        /// </summary>
        public IReadOnlyList<string> Items
        {
            // Items raises a change notification on every set, even when the same list is assigned
            // again, so listeners always refresh after FilterAndSetItems.
            get => _items;
            set
            {
                _items = value;
                OnPropertyChanged(nameof(Items));
            }
        }

        /// <summary>
        /// Whether the section should be editable.
        /// </summary>
        public bool Editable
        {
            get => _editable;
            set
            {
                // Equal values return early, so setting Editable to its current value raises no
                // change notification.
                if (_editable == value)
                {
                    return;
                }

                _editable = value;
                OnPropertyChanged(nameof(Editable));
            }
        }

        /// <summary>
        /// Command to trigger edit action.
        /// </summary>
        public IAsyncCommand EditCommand => new AsyncCommand(EditAsync);

        /// <summary>
        /// Initializes.
        /// </summary>
        /// <param name="caption">The caption.</param>
        /// <param name="openEditorAction">The action for opening the editor.</param>
        /// <param name="primaryInvitationStatus">The primary invitation status of this section.</param>
        /// <param name="furtherInvitationStatuses">The further invitation statuses of this section.</param>
        public ExternalPermissionsEditSectionViewModel(string caption, ExternalPermissionOpenEditorAction openEditorAction, CorePermissionInvitationStatus primaryInvitationStatus, params CorePermissionInvitationStatus[] furtherInvitationStatuses)
        {
            // No null check is made; if furtherInvitationStatuses were null,
            // IsIncludedInvitationStatus would fail on Contains for any status that is not the
            // primary one.
            Caption = caption;
            _openEditorAction = openEditorAction;
            _primaryInvitationStatus = primaryInvitationStatus;
            // With no further statuses, params yields an empty array, so only the primary status
            // matches.
            _furtherInvitationStatuses = furtherInvitationStatuses;
        }

        /// <summary>
        /// Filters / maps the invitation status and persons to <see cref="ICoreExternalPermissionEntry"/>s.
        /// </summary>
        /// <param name="allEntries">All permission entries.</param>
        internal void FilterAndSetItems(IReadOnlyCollection<ICoreExternalPermissionEntry> allEntries) =>
            Items = (_entries = allEntries
                    .Where(entry => entry.OwnerType == CoreExternalPermissionOwnerType.Person
                                    && IsIncludedInvitationStatus(entry.InvitationStatus))
                    .OrderBy(entry => entry.DisplayName, System.StringComparer.CurrentCultureIgnoreCase)
                    .ToList())
                .Select(entry => entry.DisplayName)
                .ToList();

        /// <summary>
        /// Returns whether a certain status equals to one of the included invitation statuses.
        /// </summary>
        /// <param name="invitationStatus">The invitation status.</param>
        /// <returns>When included <see langword="true"/> otherwise <see langword="false"/>.</returns>
        private bool IsIncludedInvitationStatus(CorePermissionInvitationStatus invitationStatus) =>
            invitationStatus == _primaryInvitationStatus || _furtherInvitationStatuses.Contains(invitationStatus);

        /// <summary>
        /// Opens the <see cref="ExternalPermissionsEditorPage"/>.
        /// </summary>
        private async Task EditAsync() =>
            await _openEditorAction(Caption, _primaryInvitationStatus, _entries);
    }
}
