/*
 * Carries out an interaction request asynchronously on behalf of the form it came from.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Interaction.Requests;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.DSL.ViewModel.Service
{
    public interface IInteractionRequestExecutor
    {
        Task ExecuteAsync(IFormViewModel sourceForm, InteractionRequest request);
    }
}
