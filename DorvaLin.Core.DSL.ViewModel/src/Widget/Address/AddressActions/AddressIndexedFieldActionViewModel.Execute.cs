using System.Linq;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Widget.Command;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Address.AddressActions
{
    /// <summary>
    /// The half of AddressIndexedFieldActionViewModel that runs the action (ExecuteCommand's target).
    /// </summary>
    public abstract partial class AddressIndexedFieldActionViewModel
    {
        /// <summary>
        /// Nothing happens while the action is not enabled or no indexed field holds a value. One
        /// filled field runs its command item at once; several are offered in a command list popup,
        /// which closes itself before running the chosen entry.
        /// </summary>
        private void Execute()
        {
            if (!Enabled)
            {
                return;
            }

            var commandItems = Fields.Where(FieldHasValue).Select(CreateActionCommandItem).ToList();
            if (commandItems.Count == 0)
            {
                return;
            }

            if (commandItems.Count == 1)
            {
                commandItems[0].ExecuteCommand.Execute(null);
                return;
            }

            var commandListViewModel = new CommandListViewModel(commandItems);
            var popup = _popupViewModelFactory.CreateFromWidget(commandListViewModel, null, null,
                new DialogPopupButton[] { new DialogPopupCloseButton() });
            _windowManager.ShowPopup(popup);
        }
    }
}
