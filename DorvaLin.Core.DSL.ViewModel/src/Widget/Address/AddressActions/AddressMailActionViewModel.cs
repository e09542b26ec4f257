/*
 * Mail action: it reads the MAILFIELDSTR-numbered fields and is enabled only while the messaging
 * service reports that email can be sent. It turns one chosen field into an AddressMailActionItem.
 */
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Address.AddressActions
{
    public sealed class AddressMailActionViewModel : AddressIndexedFieldActionViewModel
    {
        private readonly IWindowManager _windowManager;
        private readonly IMessagingService _messagingService;
        private readonly ICoreDataObject _coreDataObject;

        /// <summary>
        /// Evaluated on every read, so it follows the messaging service's current CanSendEmail.
        /// </summary>
        protected override bool Enabled => _messagingService.CanSendEmail;
        public override ICrossImage Icon { get; } = CrossImage.FromResource("businesscard_icon_email");

        /// <summary>
        /// Passes the MAILFIELDSTR prefix and leaves maxFieldIndex at its default of 10.
        /// </summary>
        public AddressMailActionViewModel(IWindowManager windowManager, IMessagingService messagingService, IPopupViewModelFactory popupViewModelFactory, ICoreDataObject coreDataObject) : base(windowManager, popupViewModelFactory, coreDataObject, "MAILFIELDSTR")
        {
            _windowManager = windowManager;
            _messagingService = messagingService;
            _coreDataObject = coreDataObject;
        }

        protected override ICommandItem CreateActionCommandItem(ICoreField field)
        {
            // Each item receives the whole data object plus the one field it acts on.
            return new AddressMailActionItem(_messagingService, _windowManager, _coreDataObject, field);
        }
    }
}
