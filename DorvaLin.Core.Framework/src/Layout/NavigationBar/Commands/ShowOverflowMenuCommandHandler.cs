/*
 * Opens the window's overflow commands as a dialog popup when the navigation bar's overflow button
 * is tapped.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Widget.Command;

namespace DorvaLin.Core.Framework.Layout.NavigationBar.Commands
{
    class ShowOverflowMenuCommandHandler : NavigationBarCommandHandlerBase
    {
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly IManageableWindow _window;

        public override string IconName => "navbar_overflow";

        public ShowOverflowMenuCommandHandler(IPopupViewModelFactory popupViewModelFactory, IManageableWindow window)
        {
            _popupViewModelFactory = popupViewModelFactory;
            _window = window;
        }

        public override Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default)
        {
            var commandListViewModel = new CommandListViewModel(_window.OverflowCommands);

            // An empty overflow list, checked through the view model's Commands, shows no popup
            // and returns Failure.
            if (!commandListViewModel.Commands.Any())
            {
                return Task.FromResult(CommandResult.Failure);
            }

            // The popup uses dialog style, an empty string caption and a single close button.
            var popupViewModel = _popupViewModelFactory.CreateFromWidget(commandListViewModel, null, string.Empty, new DialogPopupButton[] { new DialogPopupCloseButton() }, null, null, PopupStyle.Dialog);
            // Showing the popup is not awaited, so Success is returned as soon as the popup is
            // requested, not when it closes.
            _window.ShowPopupAsync(popupViewModel).Forget();

            return Task.FromResult(CommandResult.Success);
        }
    }
}
