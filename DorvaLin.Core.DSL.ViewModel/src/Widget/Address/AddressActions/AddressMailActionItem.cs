/*
 * Shows one e-mail field of an address record as an action item whose caption is the current
 * address and whose enabled state follows whether the messaging service can send e-mail. Running
 * the command asks for confirmation through the dialog manager and, only if the user confirms,
 * passes the address to the messaging service.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout.Dialog;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Address.AddressActions
{
    public class AddressMailActionItem : IAddressActionItem, ICommandItem, INotifyPropertyChanged
    {
        private readonly IMessagingService _messagingService;
        private readonly ICoreField _mailAddressField;
        private readonly IDialogManager _dialogManager;
        private readonly ICoreDataObject _addressRecord;

        /// <summary>
        /// Read from the field on every access, so the caption and the sent address reflect the
        /// field's value at that moment.
        /// </summary>
        private string EmailAddress
        {
            get { return _mailAddressField.GetValue<string>(); }
        }

        public string Caption
        {
            get { return EmailAddress; }
        }

        public string Description
        {
            get { return _mailAddressField.Caption; }
        }

        public ICrossImage Icon
        {
            get { return null; }
        }

        public string RightIcon
        {
            get { return string.Empty; }
        }

        public ButtonStyle Style => ButtonStyle.CAPTION;

        public bool Enabled => _messagingService.CanSendEmail;

        public bool Visibility => true;

        public ICommand ExecuteCommand
        {
            // Each get builds a new AsyncCommand around ExecuteAsync, so callers do not share one
            // command instance.
            get { return new AsyncCommand(ExecuteAsync); }
        }

        public AddressMailActionItem(IMessagingService messagingService, IDialogManager dialogManager,
            ICoreDataObject addressRecord, ICoreField mailAddressField)
        {
            _messagingService = messagingService;
            _dialogManager = dialogManager;
            _addressRecord = addressRecord;
            _mailAddressField = mailAddressField;
        }

        private async Task ExecuteAsync()
        {
            var confirm = await AddressUtil.ConfirmToComposeEmailAsync(_dialogManager, _addressRecord);
            if (confirm)
            {
                // The address is read again after the dialog closes, so the value sent is the
                // field's value at confirmation time.
                _messagingService.SendEmail(EmailAddress);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // handler list even if a subscriber detaches in between.
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
