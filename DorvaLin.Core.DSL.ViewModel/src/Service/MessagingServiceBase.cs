using System;
using VelreRa.Extensions;
using VelreRa.Logging;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Layout.Dialog;

namespace DorvaLin.Core.DSL.ViewModel.Service
{
    /// <summary>
    /// Opening the e-mail draft is the platform's part; when it fails, the failure is logged and the
    /// user is told, so no exception reaches the caller.
    /// </summary>
    public abstract class MessagingServiceBase : IMessagingService
    {
        private static readonly ILogger Logger = LogManager.Get<MessagingServiceBase>();

        private readonly IDialogManager _dialogManager;

        protected MessagingServiceBase(IDialogManager dialogManager)
        {
            _dialogManager = dialogManager;
        }

        public abstract bool CanSendEmail { get; }

        public void SendEmail(string emailAddress)
        {
            try
            {
                SendEmailPlatformSide(emailAddress);
            }
            catch (Exception exception)
            {
                Logger.Error("Failed to open an e-mail draft.", exception);
                _dialogManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageUnknownError).Forget();
            }
        }

        protected abstract void SendEmailPlatformSide(string emailAddress);
    }
}
