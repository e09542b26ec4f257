/*
 * Closes the address duplicate-check form with a negative result, using the shared base handler's
 * availability check and dismissal.
 */
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.AddressDuplicateCheck
{
    [HandlerForCommand("dorvalin.internal.address.duplicatecheck.Cancel")]
    public class AddressDuplicateCheckCancelCommandHandler : AddressDuplicateCheckCommandHandlerBase
    {
        protected override ModalFormResultType Result => ModalFormResultType.Negative;
    }
}
