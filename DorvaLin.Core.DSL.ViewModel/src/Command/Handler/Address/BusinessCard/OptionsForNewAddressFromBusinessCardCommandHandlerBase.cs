/*
 * Shared base for the business card options command. Availability depends only on the address
 * object type definition, and label, icon and the list of creation commands are fixed. CanExecute
 * is sealed; subclasses can change the rule only through the protected overload, which by default
 * requires the address type's CanCreate.
 */
using System;
using DorvaLin.Core.Base.Resource.Icons;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Resources;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Address.BusinessCard
{
    public abstract class OptionsForNewAddressFromBusinessCardCommandHandlerBase : CommandHandler, ICommandHandlerWithCustomContent
    {
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

        protected OptionsForNewAddressFromBusinessCardCommandHandlerBase(IObjectTypeDefinitionRepository objectTypeDefinitionRepository)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
        }

        public sealed override CommandCanExecuteState CanExecute()
        {
            IObjectTypeDefinition addressObjectTypeDefinition;
            // Short-circuits: when no address definition exists, the overload is never called.
            // This method only returns Executable or NotExecutable, never Indeterminate.
            if (
                !_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.Address,
                    out addressObjectTypeDefinition) ||
                !CanExecute(addressObjectTypeDefinition))
            {
                return CommandCanExecuteState.NotExecutable;
            }

            return CommandCanExecuteState.Executable;
        }

        protected virtual bool CanExecute(IObjectTypeDefinition addressObjectTypeDefinition)
        {
            return addressObjectTypeDefinition.CanCreate;
        }

        /// <summary>
        /// Both flags are constant true, so the custom label and icon are always reported.
        /// </summary>
        public bool HasCustomLabel => true;

        public string CustomLabel => Strings.AddressCommandLabelNewFromBusinessCard;

        public bool HasCustomIcon => true;

        public CrossIcon CustomIcon => CrossCraftyCommandIcons.GetMobileInternalIcon("business-card");

        /// <summary>
        /// The label and icon never change, so the event needs no backing field: handlers are
        /// discarded and it is never raised.
        /// </summary>
        public event EventHandler CustomContentChanged
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Ids of the five creation handlers, passed in this order to the popup factory by the
        /// derived handler.
        /// </summary>
        protected static readonly string[] CommandIds = new string[]
        {
            NewAddressFromBusinessCardPhotoFromCameraCommandHandler.CommandId,
            NewAddressFromBusinessCardPhotoFromDocumentCommandHandler.CommandId,
            NewAddressFromBusinessCardPhotoFromGalleryCommandHandler.CommandId,
            NewAddressFromBusinessCardQrCodeCommandHandler.CommandId,
            NewAddressFromBusinessCardNfcTagCommandHandler.CommandId
        };
    }
}
