using System.Collections.Generic;
using DorvaLin.Core.Framework.Widget.Command;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    public partial class ChangeMassDataSectionCommandHandler
    {
        /// <summary>
        /// The section picker's popup: the command list with a close button (as the product catalog's view picker);
        /// choosing an entry switches the section.
        /// </summary>
        private PopupViewModel CreatePopup(CommandListViewModel commandListViewModel)
        {
            return _popupViewModelFactory.CreateFromWidget(commandListViewModel, null, null, new List<DialogPopupButton> { new DialogPopupCloseButton() });
        }
    }
}
