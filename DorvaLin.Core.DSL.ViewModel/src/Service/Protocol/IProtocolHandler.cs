/*
 * Handles one protocol call that is already split into path parts and a name-to-value parameter
 * map.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorvaLin.Core.DSL.ViewModel.Service.Protocol
{
    public interface IProtocolHandler
    {
        Task HandleCallAsync(IReadOnlyCollection<string> parts, IReadOnlyDictionary<string, string> parameters);
    }
}
