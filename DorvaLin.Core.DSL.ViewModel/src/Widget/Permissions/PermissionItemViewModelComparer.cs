using System.Collections.Generic;
using DorvaLin.Core.Framework.Data.Permission.Invitation;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
    public class PermissionItemViewModelComparer : IComparer<IPermissionItemViewModel>
    {
        private PermissionItemViewModelComparer()
        {
        }

        public int Compare(IPermissionItemViewModel left, IPermissionItemViewModel right)
        {
            // Invitation state is the primary key, so captions only order entries within the same
            // state.
            var compare = Comparer<int>.Default.Compare(GetInvitationStatusSortKey(left), GetInvitationStatusSortKey(right));
            if (compare == 0)
            {
                // Ties on invitation state fall back to caption, case-insensitive in the current
                // culture; null items or captions are passed through to string.Compare.
                compare = string.Compare(left?.Caption, right?.Caption, System.StringComparison.CurrentCultureIgnoreCase);
            }
            return compare;
        }

        private static int GetInvitationStatusSortKey(IPermissionItemViewModel item)
        {
            // A null item and an item with no invitation state both map to 1, sorting right after
            // invited entries that have not responded.
            switch (item?.InvitationStatus)
            {
                    //Invited (no response yet) on top so we can see the open requests
                case CorePermissionInvitationStatus.NoResponse:
                    return 0;
                case null:
                    return 1;
                    // Marked for removal: an entry that held an invitation is uninvited rather than dropped.
                case CorePermissionInvitationStatus.Uninvited:
                    return 2;
                case CorePermissionInvitationStatus.Declined:
                    return 3;
                case CorePermissionInvitationStatus.Accepted:
                    return 4;
                case CorePermissionInvitationStatus.TimedOut:
                    return 5;
                case CorePermissionInvitationStatus.Reminded:
                    return 6;
                default:
                    // Any state not listed sorts last.
                    return 7;
            }
        }
        
        /// <summary>
        /// A single shared instance; the private constructor means callers use this field.
        /// </summary>
        public static PermissionItemViewModelComparer Default = new PermissionItemViewModelComparer();

    }

}
