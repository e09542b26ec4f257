/*
 * Builds the entries shown in the permissions widget. It loads users, groups and resources from
 * the owner repository and matches each one to the permissions whose RightOwnerGguid equals its
 * GGUID. It keeps only the pairs that the permission decision marks as participant or as
 * permission owner. Matches become item view models, or, for users with an address, partial core
 * data objects. Each public call reloads from the repository; nothing is cached between calls.
 */
using DorvaLin.Core.DSL.ViewModel.Data.Permissions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Decision;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Navigation;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
    public class PermissionItemFactory : IPermissionItemFactory
    {
        public PermissionItemFactory(
            ICoreDataObjectFactory coreDataObjectFactory,
            IPermissionOwnerRepository permissionOwnerRepository,
            IPermissionDecision permissionDecision,
            IImageProviders imageProviders,
            INavigationService navigationService,
            INavigationDecisionService navigationDecisionService)
        {
            _coreDataObjectFactory = coreDataObjectFactory;
            _permissionOwnerRepository = permissionOwnerRepository;
            _permissionDecision = permissionDecision;
            _imageProviders = imageProviders;
            _navigationService = navigationService;
            _navigationDecisionService = navigationDecisionService;
        }

        /// <summary>
        /// Every item gets the image providers and navigation services held by the factory. The
        /// list methods below also pass this method as their Select selector.
        /// </summary>
        public PermissionsItemViewModel GetPermissionOwnerAsItemViewModel(IPermissionObject permissionObject)
        {
            return new PermissionsItemViewModel(permissionObject, _imageProviders, _navigationService, _navigationDecisionService);
        }

        /// <summary>
        /// Matches against users, groups and resources, so a participant permission held by a group
        /// or resource also yields an item. The address variant below matches users only.
        /// </summary>
        public async Task<IEnumerable<PermissionsItemViewModel>> GetParticipantsAsItemViewModels(IList<Permission> permissions)
        {
            var permissionOwnerList = await GetPermissionObjects();

            return SelectPermissionObjects(permissions, permissionOwnerList, true).Select(GetPermissionOwnerAsItemViewModel).ToList();
        }

        public async Task<IList<ICoreDataObject>> GetParticipantsAsAddressDataObjects(IList<Permission> permissions)
        {
            var permissionUsers = await _permissionOwnerRepository.GetAllUsers();
            var participants = SelectPermissionObjects(permissions, permissionUsers, true);

            return CreateAddressDataObjectsForUsers(participants);
        }

        /// <summary>
        /// Leaving right at its default of 0 turns off the access-right filter. Filtering runs
        /// before the join, so a dropped permission produces no item.
        /// </summary>
        public async Task<IEnumerable<PermissionsItemViewModel>> GetPermissionOwnersAsItemViewModels(ObjectTypeName objectTypeName, IList<Permission> permissions, bool includeInvited, PermissionRight right = default(PermissionRight))
        {
            var filteredPermissions = FilterPermissions(objectTypeName, permissions, includeInvited, right);

            var permissionOwnerList = await GetPermissionObjects();

            return SelectPermissionObjects(filteredPermissions, permissionOwnerList, false).Select(GetPermissionOwnerAsItemViewModel).ToList();
        }

        public async Task<IList<ICoreDataObject>> GetPermissionOwnersAsAddressDataObjects(IList<Permission> permissions)
        {
            var permissionUsers = await _permissionOwnerRepository.GetAllUsers();
            var permissionUsersFromPermission = SelectPermissionObjects(permissions, permissionUsers, false);

            return CreateAddressDataObjectsForUsers(permissionUsersFromPermission);
        }

        #region private helper
        /// <summary>
        /// The three repository calls are awaited one after another. Casting the users to
        /// IPermissionObject gives the sequences a common element type for Concat. The result lists
        /// users first, then groups, then resources.
        /// </summary>
        private async Task<IList<IPermissionObject>> GetPermissionObjects()
        {
            var contacts = await _permissionOwnerRepository.GetAllUsers();
            var customerAccounts = await _permissionOwnerRepository.GetAllGroups();
            var accountNumbers = await _permissionOwnerRepository.GetAllResources();
            return contacts.Select(user => (IPermissionObject)user).Concat(customerAccounts).Concat(accountNumbers).ToList();
        }

        private IList<Permission> FilterPermissions(ObjectTypeName objectTypeName, IList<Permission> permissions, bool includeInvited, PermissionRight right)
        {
            // Example: with right 0 and includeInvited true, every permission passes. With a
            // nonzero right, only permissions whose AccessRight equals it remain. With
            // includeInvited false, permissions the decision service flags as invited for
            // objectTypeName are also removed.
            return permissions.Where(permission => (right == 0 || (PermissionRight)permission.AccessRight == right) && (includeInvited || _permissionDecision.HasInvitedRole(objectTypeName, permission) == false)).ToList();
        }

        private IList<ICoreDataObject> CreateAddressDataObjectsForUsers(IEnumerable<IUserObject> permissionUsers)
        {
            // Users without an address are skipped, so the result can be shorter than the input.
            // An empty input gives an empty list.
            var addressDataObjects = permissionUsers.Where(user => user.HasAddress)
                .Select(user => _coreDataObjectFactory.CreatePartial(user.GetAddressDataObject()))
                .ToList();
            return addressDataObjects;
        }

        private List<T> SelectPermissionObjects<T>(IEnumerable<Permission> permissions, IEnumerable<T> permissionOwnerList, bool isParticipant) where T : IPermissionObject
        {
            // This is an inner join on GGUID. An owner with two matching permissions that pass the
            // check appears twice, and a permission with no matching owner is dropped. Results
            // follow the order of the owner list.
            var participants = permissionOwnerList.Join(permissions, permissionObject => permissionObject.GGUID,
                permission => permission.RightOwnerGguid, (permissionObject,
                    permission) => new { permissionObject, permission }).Where(a => isParticipant? IsParticipant(a.permission) : IsPermissionOwner(a.permission)).Select(a => a.permissionObject);
            return participants.ToList();
        }

        private bool IsParticipant(Permission permission)
        {
            return _permissionDecision.IsParticipant(permission);
        }

        private bool IsPermissionOwner(Permission permission)
        {
            return _permissionDecision.IsPermissionOwner(permission);
        }

        /// <summary>
        /// All six dependencies are set once in the constructor and are never replaced.
        /// </summary>
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly IPermissionOwnerRepository _permissionOwnerRepository;
        private readonly IPermissionDecision _permissionDecision;
        private readonly IImageProviders _imageProviders;
        private readonly INavigationService _navigationService;
        private readonly INavigationDecisionService _navigationDecisionService;
        #endregion
    }
}
