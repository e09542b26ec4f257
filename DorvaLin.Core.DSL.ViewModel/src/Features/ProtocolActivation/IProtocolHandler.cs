using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorvaLin.Core.DSL.ViewModel.Features.ProtocolActivation
{
    /// <summary>
    /// Handler which is associated with the next part of a <see cref="ProtocolCallConstants.StandardCallFormat"/>
    /// </summary>
    public interface IProtocolHandler
    {
        /// <summary>
        /// Handles a protocol call.
        /// </summary>
        /// <param name="parts">
        /// The split parts of the call, separated by "/" or ":" or ";".
        /// The first or first and second part are already consumed, depending on whether the first part identifies the app.
        /// </param>
        /// <param name="parameters">The parsed parameters, first result of <see cref="ProtocolCallConstants.ParameterParser"/></param>
        Task HandleCallAsync(IReadOnlyCollection<string> parts, IReadOnlyDictionary<string, string> parameters);
    }
}
