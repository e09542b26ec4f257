/*
 * Saves an address record and, just before the save, fills the system-user GUID field from the
 * system-user name field. The name is matched against the display names of all user-type
 * permission owners. The matching owner's GUID is written, and a blank or unmatched name writes
 * null.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.DSL.ViewModel.Service.AddressDuplicateCheck;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;
using LorleRix.Backend;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    [HandlerForCommand("smartdesign.address.saveAddress")]
    public class SaveAddressRecordCommandHandler : SaveChangesCommandHandler
    {
        private static readonly FieldName SysUsernameField = "ADDRESSSYSUSERNAME";
        private static readonly FieldName SysUserGuidField = "ADDRESSSYSUSERGUID";

        private readonly ICorePermissionOwnerRepository _corePermissionOwnerRepository;

        public SaveAddressRecordCommandHandler(IWindowManager windowManager, IDataObjectRepository dataObjectRepository,
            IBackend backend, IAddressDuplicateCheckHandler addressDuplicateCheckHandler, IFeatureSet featureSet,
            ICorePermissionOwnerRepository corePermissionOwnerRepository)
            : base(windowManager, dataObjectRepository, backend, addressDuplicateCheckHandler, featureSet)
        {
            _corePermissionOwnerRepository = corePermissionOwnerRepository;
        }

        protected override async Task OnBeforeSaveAsync(IDataObjectContextItem contextItem)
        {
            // The base pre-save work runs first, so the GUID lookup sees the record as the base
            // left it.
            await base.OnBeforeSaveAsync(contextItem);
            var newAddressSysUserGuidValue = await SearchSysUserGuid(contextItem);
            // Written on every save, so clearing or changing the name also clears or replaces the
            // stored GUID.
            contextItem.DataObject[SysUserGuidField].SetValue(newAddressSysUserGuidValue);
        }

        private async Task<GUID> SearchSysUserGuid(IDataObjectContextItem contextItem)
        {
            // A null context item or data object short-circuits this chain to null, which takes
            // the empty-name path.
            var sysUsername = contextItem?.DataObject?[SysUsernameField].GetValue<string>();
            if (string.IsNullOrEmpty(sysUsername))
            {
                return null;
            }

            // Fetches every user owner and matches by display name; for example, a name that no
            // owner carries returns null.
            var ownerSubset = await _corePermissionOwnerRepository.GetAllAsync(CorePermissionOwnerType.User);

            if (ownerSubset.TryGetByDisplayName(sysUsername, out var owner))
            {
                return owner.Gguid;
            }

            return null;
        }
    }
}
