/*
 * Base view model for one permission entry in a list, wrapping an IPermissionObject. The
 * constructor stores the image providers and then builds the icon: a default icon chosen by user
 * type, plus an address image from the derived class when the object is a user with an address
 * record. SetInvitationStatus stores a nullable invitation status that drives Description,
 * InvitationStatusIcon and the sort order. Equality and hashing go by the wrapped object's GGUID,
 * while CompareTo orders by user type, then invitation status, then caption.
 */
using System;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.ConflictChecking;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Internal.Items;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Invitation;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Permission.Invitation;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
    /// <summary>
    /// The base class for any type of implementing a permission, visible from the client.
    /// </summary>
    public abstract class PermissionsItemViewModelBase : ListItemViewModel<IPermissionObject>, IEquatable<PermissionsItemViewModelBase>, IComparable<PermissionsItemViewModelBase>, IInternalPermissionItemViewModel
    {

        #region Data...
        protected readonly IImageProviders ImageProviders;

        /// <summary>
        /// Backing field for FreeBusyState, written only through its private setter so that each
        /// change raises a notification.
        /// </summary>
        private FreeBusyState _freeBusyState;
        #endregion


        #region Implem...
        /// <summary>
        /// Called from the base constructor, so an override runs before the derived constructor
        /// body and can rely only on state set before that point, such as ImageProviders.
        /// </summary>
        protected abstract void AddAddressImage(CrossImageBuilder imageBuilder, GUID guid);

        /// <summary>
        /// True only when the wrapped object is an IUserObject whose HasAddress is set; any other
        /// object type gives false.
        /// </summary>
        protected bool IsUserWithAddress => Object is IUserObject && ((IUserObject)Object).HasAddress;
        #endregion


        #region Interface Impl...
        public override string Caption => Object.DisplayName;
        /// <summary>
        /// Uses the invitation status text when a status is set and falls back to the object's own
        /// description when it is null.
        /// </summary>
        public override string Description => GetDescription();

        public int OwnerOid => Object.Oid;

        public GUID OwnerGuid => Object.GGUID;

        /// <summary>
        /// Changed only through SetInvitationStatus, which also raises the notifications for the
        /// values that depend on it.
        /// </summary>
        public CorePermissionInvitationStatus? InvitationStatus { get; private set; }

        /// <summary>
        /// Null while no invitation status is set.
        /// </summary>
        public string InvitationStatusIcon => InvitationStatus != null ? PermissionInvitationUtils.GetInvitationStatusIcon(InvitationStatus.Value) : null;

        public FormState Mode { get; set; }
        #endregion


        #region Constructors...
        protected PermissionsItemViewModelBase(IPermissionObject permissionObject, IImageProviders imageProviders)
            : base(permissionObject)
        {
            // Must be assigned before SetImage, because AddAddressImage overrides called from
            // SetImage may need the image providers.
            ImageProviders = imageProviders;

            SetImage();
        }
        #endregion


        #region Private...
        private void SetImage()
        {
            CrossImageBuilder imgBuilder = new CrossImageBuilder();
            imgBuilder.AddImageResource(GetDefaultIconForUserType(Object.UserType), CrossImageLoaderFlags.ContinueWithNextSourceAfterLoading);

            // Null when the object is not an IUserObject or has no address record, in which case
            // the icon holds only the default image.
            GUID addressGuid = (Object as IUserObject)?.GGUIDOfAddressRecord;
            if (addressGuid != null)
            {
                AddAddressImage(imgBuilder, addressGuid);
            }

            Icon = imgBuilder.Build();
        }

        private static string GetDefaultIconForUserType(UserType userType)
        {
            switch (userType)
            {
                case UserType.User:
                    return "permissionowner_user";

                case UserType.Group:
                    return "permissionowner_group";

                case UserType.Resource:
                    return "permissionowner_resource";

                default:
                    // Any other user type gets an empty resource name.
                    return string.Empty;
            }
        }

        private string GetDescription()
        {
            return InvitationStatus != null ? PermissionInvitationUtils.GetInvitationStatusDescription(InvitationStatus.Value) : Object.Description;
        }

        /// <summary>
        /// Raises the change of the status and of Description and InvitationStatusIcon, which depend
        /// on it; the sort order, which also depends on it, is not updated here.
        /// </summary>
        public void SetInvitationStatus(CorePermissionInvitationStatus? invitationStatus)
        {
            InvitationStatus = invitationStatus;
            OnPropertyChanged(nameof(InvitationStatus));
            OnPropertyChanged(nameof(InvitationStatusIcon));
            OnPropertyChanged(nameof(Description));
        }
        #endregion


        #region Equals
        public static bool operator ==(PermissionsItemViewModelBase left, PermissionsItemViewModelBase right)
        {
            // The static object.Equals handles null operands and otherwise calls the
            // Equals(object) override, so its runtime type check applies here too.
            return Equals(left, right);
        }

        public static bool operator !=(PermissionsItemViewModelBase left, PermissionsItemViewModelBase right)
        {
            return !Equals(left, right);
        }
        #endregion


        #region Free/Busy data
        public FreeBusyState FreeBusyState
        {
            get
            {
                return _freeBusyState;
            }
            private set
            {
                _freeBusyState = value;
                OnPropertyChanged(nameof(FreeBusyState));
            }
        }

        /// <summary>
        /// The base version records only the state and ignores the conflicting items data.
        /// </summary>
        public virtual void SetFreeBusyState(FreeBusyState freeBusyState, ICoreMassData conflictingItemsMassData)
        {
            FreeBusyState = freeBusyState;
        }
        #endregion


        #region IEQUATABLE
        public bool Equals(PermissionsItemViewModelBase other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Two distinct instances wrapping objects with the same GGUID are equal; this typed
            // overload does not compare runtime types as Equals(object) does.
            return Object.GGUID == other.Object.GGUID;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, null))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Items of different derived types are never equal through this overload, even when
            // their GGUIDs match.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((PermissionsItemViewModelBase)obj);
        }

        public override int GetHashCode()
        {
            // Items with a null GGUID all share the hash 0.
            if (Object.GGUID == null)
            {
                return 0;
            }

            return Object.GGUID.GetHashCode();
        }
        #endregion


        #region ICOMPARABLE
        public int CompareTo(PermissionsItemViewModelBase other)
        {
            // User type is the primary key, compared by the enum's numeric value.
            int result = GetUserTypeSortKey(Object.UserType).CompareTo(GetUserTypeSortKey(other.Object.UserType));
            if (result == 0)
            {
                // For two users where one is Declined and one has no status, the keys are 2 and 1,
                // so the one without a status sorts first.
                result = GetInvitationStatusSortKey(InvitationStatus).CompareTo(GetInvitationStatusSortKey(other.InvitationStatus));
            }

            if (result == 0)
            {
                // Last tie-breaker, ignoring case under the current culture, so "anna" and "Anna"
                // compare as equal.
                result = string.Compare(Caption, other.Caption, StringComparison.CurrentCultureIgnoreCase);
            }

            return result;
        }

        private static int GetUserTypeSortKey(UserType userType)
        {
            // The order follows the numeric values of the UserType members, not their names.
            return (int)userType;
        }

        /// <summary>
        /// Unknown sorts first (0) and Declined last (2). Every other status, and null, sorts in
        /// between (1).
        /// </summary>
        private static int GetInvitationStatusSortKey(CorePermissionInvitationStatus? invitationStatus)
        {
            if (invitationStatus == CorePermissionInvitationStatus.Unknown)
            {
                return 0;
            }

            if (invitationStatus == CorePermissionInvitationStatus.Declined)
            {
                return 2;
            }

            return 1;
        }
        #endregion
    }
}
