/*
 * Makes an email string field tappable. The tap command sends only if the messaging service can
 * send and the value is non-empty. When the bound object is an address, the user must first
 * confirm through a dialog. The address is then handed to the messaging service. Tappable is read
 * from the service on every access, so it follows the service's current capability rather than a
 * stored flag.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Framework.Widget.View;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
    [UseAssociatedViewForAllSubclassesOf(typeof(IFieldWithHyperlinkValueViewModel))]
    public class MailFieldViewModel : StringFieldViewModel, IFieldWithHyperlinkValueViewModel
    {
        #region constructors

        public MailFieldViewModel(
            IMainThreadDispatcher mainThreadDispatcher,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IImageProviders imageProviders,
            IScriptEvaluatorFactory scriptEvaluatorFactory,
            IMessagingService messagingService,
            IDialogManager dialogManager)
            : base(mainThreadDispatcher, objectTypeDefinitionRepository, imageProviders, scriptEvaluatorFactory)
        {
            _messagingService = messagingService;
            _dialogManager = dialogManager;
        }

        #endregion


        #region members

        private readonly IMessagingService _messagingService;
        private readonly IDialogManager _dialogManager;

        #endregion


        #region interface

        async Task SendEmailAsync()
        {
            // The value is copied once, so the emptiness check and the final send use the same
            // string even if Value changes during the awaited confirmation dialog.
            var email = Value;

            if (!Tappable || string.IsNullOrEmpty(email))
            {
                return;
            }

            // Only address objects need confirmation; every other object type goes straight to
            // sending. A declined dialog (false) ends the method without sending anything.
            if (DataObject.ObjectTypeName == ObjectTypeNames.Address)
            {
                var confirmedSns = await AddressUtil.ConfirmToComposeEmailAsync(_dialogManager, DataObject);
                if (!confirmedSns)
                {
                    return;
                }
            }

            _messagingService.SendEmail(email);
        }

        public bool Tappable => _messagingService.CanSendEmail;

        /// <summary>
        /// Each read of this property builds a new command wrapping SendEmailAsync.
        /// </summary>
        public IAsyncCommand TapCommand => new AsyncCommand(SendEmailAsync);

        #endregion
    }
}
