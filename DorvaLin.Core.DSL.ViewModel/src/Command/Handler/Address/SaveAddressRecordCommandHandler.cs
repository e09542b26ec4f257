/*
 * Before an address record is saved, this runs the inherited pre-save steps and then fills the
 * ADDRESSSYSUSERGUID field from the ADDRESSSYSUSERNAME field. The username is matched against the
 * display names of the user-type permission owners, and the matched owner's Gguid is stored. An
 * empty username or a failed match stores null instead.
 */
using System.Threading.Tasks;
using DorvaLin.Core.DSL.ViewModel.Service.AddressDuplicateCheck;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using LorleRix.Backend;
using Backend = LorleRix.Backend.Server.XrmBackend;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Address
{
    [HandlerForCommand("smartdesign.address.saveAddress")]
    public class SaveAddressRecordCommandHandler : SaveChangesCommandHandler
    {
        private static readonly FieldName SysUsernameField = "ADDRESSSYSUSERNAME";
        private static readonly FieldName SysUserGuidField = "ADDRESSSYSUSERGUID";

        /// <summary>
        /// Supplies the user permission owners that SearchSysUserGuid searches on each save.
        /// </summary>
        private readonly ICorePermissionOwnerRepository _corePermissionOwnerRepository;

        public SaveAddressRecordCommandHandler(IWindowManager windowManager, IDataObjectRepository dataObjectRepository, IBackend backend,
            IAddressDuplicateCheckHandler addressDuplicateCheckHandler, IFeatureSet featureSet, ICorePermissionOwnerRepository corePermissionOwnerRepository) : base(windowManager, dataObjectRepository,
            backend, addressDuplicateCheckHandler, featureSet)
        {
            _corePermissionOwnerRepository = corePermissionOwnerRepository;
        }

        protected override async Task OnBeforeSaveAsync(IDataObjectContextItem contextItem)
        {
            await base.OnBeforeSaveAsync(contextItem);

            // The lookup runs after the base pre-save work has finished. Its result, null
            // included, overwrites whatever GUID the field held, so clearing the username also
            // clears the stored GUID.
            GUID sysUserGuid = SearchSysUserGuid(contextItem);
            contextItem.DataObject[SysUserGuidField].SetValue(sysUserGuid);
        }

        private GUID SearchSysUserGuid(IDataObjectContextItem contextItem)
        {
            // Null-conditional access yields null when the context item or its data object is
            // missing, and that null takes the empty-username path below.
            string sysUsername = contextItem?.DataObject?[SysUsernameField].GetValue<string>();

            if (string.IsNullOrEmpty(sysUsername))
            {
                return null;
            }

            // Only owners of type User are candidates, and the username must equal an owner's
            // display name as TryGetByDisplayName compares it.
            var corePermissionOwners = _corePermissionOwnerRepository.GetAll(CorePermissionOwnerType.User);
            if (!corePermissionOwners.TryGetByDisplayName(sysUsername, out ICorePermissionOwner foundCorePermissionOwner))
            {
                return null;
            }

            return foundCorePermissionOwner.Gguid;
        }
    }
}
