/*
 * Declares an asynchronous handler that receives a call as read-only path parts and name-to-value
 * parameters.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorvaLin.Core.DSL.ViewModel.Features.LinkActivation
{
    public interface ILinkActivationHandler
    {
        /// <summary>
        /// handles the API-Request
        /// </summary>
        Task HandleCallAsync(IReadOnlyCollection<string> parts, IReadOnlyDictionary<string, string> parameters);
    }
}
