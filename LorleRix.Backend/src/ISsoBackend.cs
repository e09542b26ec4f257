using LorleRix.Backend.Rest;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace LorleRix.Backend
{
    /// <summary>
    /// Defines operations on SSO server 'backend'
    /// </summary>
    public interface ISsoBackend : IRestBackend<ISsoBackend>
    {
        /// <summary>
        /// Performs SSO login 
        /// </summary>
        /// <param name="databaseName">The database name, if left empty the server proposes a selection form.</param>
        /// <param name="languageCode">The language code. Defaults to the language of the client</param>
        /// <param name="cancellationToken">The cancellation token for async operations</param>
        /// <returns>New auth. token</returns>
        Task<String> LoginAsync(string databaseName = "", string languageCode = "", CancellationToken cancellationToken = default(CancellationToken));
    }
}
