/*
 * Supplies the web version of the indexed-field address action. The base Execute turns each filled
 * field into an AddressWebActionItem, then runs it directly or offers several in a popup.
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
    /// <summary>
    /// Web action over the address type's WWWFIELDSTR fields; always enabled.
    /// </summary>
    public sealed class AddressWebActionViewModel : AddressIndexedFieldActionViewModel
    {
        private readonly ISystemServices _systemServices;

        /// <summary>
        /// Because this is always true, whether a tap does anything depends only on whether a field
        /// holds a value.
        /// </summary>
        protected override bool Enabled => true;
        public override ICrossImage Icon { get; } = CrossImage.FromResource("businesscard_icon_www");

        public AddressWebActionViewModel(IWindowManager windowManager, ISystemServices systemServices, IPopupViewModelFactory popupViewModelFactory, ICoreDataObject coreDataObject) : base(windowManager, popupViewModelFactory, coreDataObject, "WWWFIELDSTR")
        {
            _systemServices = systemServices;
        }

        /// <summary>
        /// Only the system services and the field reach the item; the window manager and the data
        /// object stay with the base.
        /// </summary>
        protected override ICommandItem CreateActionCommandItem(ICoreField field)
        {
            return new AddressWebActionItem(_systemServices, field);
        }
    }
}
