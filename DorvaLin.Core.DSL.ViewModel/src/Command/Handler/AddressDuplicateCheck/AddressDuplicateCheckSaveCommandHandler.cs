/*
 * Closes the address duplicate-check form with a positive result, using the shared base handler's
 * availability check and dismissal.
 */
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.AddressDuplicateCheck
{
    [HandlerForCommand("dorvalin.internal.address.duplicatecheck.Save")]
    public class AddressDuplicateCheckSaveCommandHandler : AddressDuplicateCheckCommandHandlerBase
    {
        protected override ModalFormResultType Result => ModalFormResultType.Positive;
    }
}
