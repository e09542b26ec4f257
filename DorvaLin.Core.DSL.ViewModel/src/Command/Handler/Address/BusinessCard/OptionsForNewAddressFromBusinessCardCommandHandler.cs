/*
 * Handles the business card command by showing a popup that lists the individual ways to create an
 * address from a card. Availability comes from the base class. When the command cannot execute, it
 * returns Failure without showing anything; otherwise the popup's own result becomes the command's
 * result.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Resources;
using DorvaLin.Core.DSL.ViewModel.Layout.Popup.CommandLists;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Base.Resource.Icons;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Threading;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Address.BusinessCard
{
    [HandlerForCommand("smartdesign.address.new_from_businesscard")]
    public class OptionsForNewAddressFromBusinessCardCommandHandler : OptionsForNewAddressFromBusinessCardCommandHandlerBase
    {
        private readonly ICommandListPopupFactory _commandListPopupFactory;

        public OptionsForNewAddressFromBusinessCardCommandHandler(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, ICommandListPopupFactory commandListPopupFactory) : base(objectTypeDefinitionRepository)
        {
            _commandListPopupFactory = commandListPopupFactory;
        }

        public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            // Checks again at execution time, so a call made while addresses cannot be created
            // fails instead of opening an empty choice.
            if (CanExecute() != CommandCanExecuteState.Executable)
            {
                return CommandResult.Failure;
            }

            // The popup gets the base's CommandIds in their array order, titled with the same
            // label the base reports as CustomLabel.
            return await InteractableTaskExecutor.YieldAndAwaitAsync(_commandListPopupFactory.Create(CommandIds, Strings.AddressCommandLabelNewFromBusinessCard).ShowAsync());
        }
    }
}
