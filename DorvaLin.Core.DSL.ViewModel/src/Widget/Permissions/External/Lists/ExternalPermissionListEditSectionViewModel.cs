/*
 * Holds one section of an external permission list. It filters a full entry list down to the
 * invitation statuses it was built for, turns each kept entry into an item view model, and exposes
 * edit and remove commands. Until FilterAndSetItems or the Items setter runs, Items is an empty
 * array, so HasItems is false. The edit command hands the filtered entries back to a
 * caller-supplied editor action. Removal forwards an item's entry to a caller-supplied remove
 * action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Data.Permission.Entry;
using DorvaLin.Core.Framework.Data.Permission.Invitation;
using DorvaLin.Core.Framework.Data.Permission.Owner;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.External.Lists
{
    public class ExternalPermissionListEditSectionViewModel : BaseViewModel
    {
        public delegate System.Threading.Tasks.Task ExternalPermissionOpenEditorAction(string title, CorePermissionInvitationStatus invitationStatus, IReadOnlyList<ICoreExternalPermissionEntry> permissionEntries);

        public delegate void ExternalPermissionEntryRemoveAction(ICoreExternalPermissionEntry permissionEntry);

        public delegate bool ExternalPermissionRemovableDelegate(ICoreExternalPermissionEntry permissionEntry);


        private readonly bool _displayEmailAddressesOnly;
        private readonly ExternalPermissionOpenEditorAction _openEditorAction;
        private readonly CorePermissionInvitationStatus _primaryInvitationStatus;
        private readonly CorePermissionInvitationStatus[] _furtherInvitationStatuses;

        private IReadOnlyList<ICoreExternalPermissionEntry> _entries = Array.Empty<ICoreExternalPermissionEntry>();

        private IReadOnlyList<ExternalPermissionListEditSectionItemViewModel> _items = Array.Empty<ExternalPermissionListEditSectionItemViewModel>();
        private bool _enabled = true;


        public string Caption { get; }

        public IReadOnlyList<ExternalPermissionListEditSectionItemViewModel> Items
        {
            get => _items;
            set
            {
                // HasItems is derived from Items, so its change is raised as well. Both
                // notifications fire even when the same list is assigned again.
                _items = value;
                OnPropertyChanged(nameof(Items));
                OnPropertyChanged(nameof(HasItems));
            }
        }

        public bool HasItems => Items.Any();

        public bool Enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                OnPropertyChanged(nameof(Enabled));
            }
        }

        /// <summary>
        /// False when no editor action was given, in which case EditAsync does nothing.
        /// </summary>
        public bool Editable => _openEditorAction != null;
        /// <summary>
        /// Each read builds a new AsyncCommand around EditAsync.
        /// </summary>
        public IAsyncCommand EditCommand => new AsyncCommand(EditAsync);

        public ICommand<ExternalPermissionListEditSectionItemViewModel> RemoveItemCommand { get; }


        public ExternalPermissionListEditSectionViewModel(string caption, bool displayEmailAddressesOnly, ExternalPermissionOpenEditorAction openEditorAction, ExternalPermissionEntryRemoveAction entryRemoveAction, CorePermissionInvitationStatus primaryInvitationStatus, params CorePermissionInvitationStatus[] furtherInvitationStatuses)
        {
            Caption = caption;
            _displayEmailAddressesOnly = displayEmailAddressesOnly;
            _openEditorAction = openEditorAction;
            _primaryInvitationStatus = primaryInvitationStatus;
            _furtherInvitationStatuses = furtherInvitationStatuses;

            // Null when no remove action was given, so a bound renderer receives no remove
            // command.
            RemoveItemCommand = entryRemoveAction != null ? new SimpleCommand<ExternalPermissionListEditSectionItemViewModel>((item) =>
            {
                entryRemoveAction?.Invoke(item.Entry);
            }) : null;
        }

        internal void FilterAndSetItems(IReadOnlyCollection<ICoreExternalPermissionEntry> allEntries, ExternalPermissionRemovableDelegate isRemovableFunc)
        {
            // An entry is kept only if it passes both tests. When display-email-only is set,
            // internal owners are dropped. Its status must also match the primary status or one of
            // the further statuses. With no further statuses passed, params yields an empty array,
            // so only the primary status matches.
            _entries = allEntries.Where(entry => (!_displayEmailAddressesOnly || !entry.IsInternalOwner) && IsIncludedInvitationStatus(entry.InvitationStatus)).ToList();
            // Items are sorted by title, ignoring case under the current culture. _entries keeps
            // the incoming order, and that unsorted list is what the editor later receives.
            Items = _entries.Select(entry => CreateItem(entry, isRemovableFunc)).OrderBy(item => item.Title, StringComparer.CurrentCultureIgnoreCase).ToList();
        }

        private bool IsIncludedInvitationStatus(CorePermissionInvitationStatus invitationStatus)
        {
            return invitationStatus == _primaryInvitationStatus || _furtherInvitationStatuses.Contains(invitationStatus);
        }

        private ExternalPermissionListEditSectionItemViewModel CreateItem(ICoreExternalPermissionEntry entry, ExternalPermissionRemovableDelegate isRemovableFunc)
        {
            var title = entry.DisplayName;
            // A null or empty display name falls back to the email address, and to an empty string
            // when that is null too, so Title is never null.
            if (string.IsNullOrEmpty(title))
            {
                title = entry.EmailAddress ?? string.Empty;
            }

            ICrossImage icon = null;
            bool isInternalOwner;
            if (entry.IsInternalOwner)
            {
                isInternalOwner = true;

                // Resource owners get the resource icon, and every other internal owner type gets
                // the user icon. Non-internal entries keep a null icon.
                var iconName = entry.OwnerType == CoreExternalPermissionOwnerType.Resource ? "permissionowner_resource" : "permissionowner_user";
                icon = CrossImage.FromResource(iconName);
            }
            else
            {
                isInternalOwner = false;
            }

            // Removability is decided per entry by the caller's delegate when the item is built.
            return new ExternalPermissionListEditSectionItemViewModel(entry, title, isInternalOwner, icon, isRemovableFunc(entry));
        }

        private async System.Threading.Tasks.Task EditAsync()
        {
            if (_openEditorAction != null)
            {
                // Only the primary status is passed, not the further ones, together with the
                // filtered entries.
                await _openEditorAction(Caption, _primaryInvitationStatus, _entries);
            }
        }
    }
}
