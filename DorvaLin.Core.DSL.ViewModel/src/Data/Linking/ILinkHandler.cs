/*
 * Declares how the result of a closed modal form is handled for linking, yielding a data object.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using LorleRix.DomainEntity;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.DSL.ViewModel.Data.Linking
{
    public interface ILinkHandler
    {
        /// <summary>
        /// Initial field values and the cancellation source are optional and default to null.
        /// ILinkCommandParameters supplies the target type, relation name and roles.
        /// </summary>
        Task<ICoreDataObject> HandleLinkToResponse(IFormViewModel formViewModel,
                                                   ModalFormResult modalFormResult,
                                                   ILinkCommandParameters linkCommandParameters,
                                                   IDictionary<FieldName, object> initialFieldValues = null,
                                                   CancellationTokenSource cancellationTokenSource = null);
    }
}
