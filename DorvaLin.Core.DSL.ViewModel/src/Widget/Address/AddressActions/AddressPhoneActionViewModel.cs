/*
 * Supplies the phone-call version of the indexed-field address action. The base Execute collects
 * the fields that hold a value and turns each one into an item through CreateActionCommandItem. It
 * then runs a single item at once, or lists several in a popup.
 */
using DorvaLin.Core.DSL.ViewModel.Service.PhoneCall;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Address.AddressActions
{
    /// <summary>
    /// Phone action over the address type's PHONEFIELDSTR fields; enabled while the device can make
    /// phone calls.
    /// </summary>
    public sealed class AddressPhoneActionViewModel : AddressIndexedFieldActionViewModel
    {
        private readonly IWindowManager _windowManager;
        private readonly IPhoneCallService _phoneCallService;
        private readonly ICoreDataObject _coreDataObject;

        /// <summary>
        /// When the phone service reports that no call can be made, the base Execute returns before
        /// it looks at any field, so a tap does nothing.
        /// </summary>
        protected override bool Enabled => _phoneCallService.CanMakePhoneCall;
        public override ICrossImage Icon { get; } = CrossImage.FromResource("businesscard_icon_phone");

        public AddressPhoneActionViewModel(IWindowManager windowManager, IPhoneCallService phoneCallService, IPopupViewModelFactory popupViewModelFactory, ICoreDataObject coreDataObject) : base(windowManager, popupViewModelFactory, coreDataObject, "PHONEFIELDSTR")
        {
            _windowManager = windowManager;
            _phoneCallService = phoneCallService;
            _coreDataObject = coreDataObject;
        }

        /// <summary>
        /// The base Execute calls this once for each field that holds a value. Unlike the web
        /// variant, the item also receives the window manager and the data object along with the
        /// field.
        /// </summary>
        protected override ICommandItem CreateActionCommandItem(ICoreField field)
        {
            return new AddressPhoneActionItem(_phoneCallService, _windowManager, _coreDataObject, field);
        }
    }
}
