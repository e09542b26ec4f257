using System.Net;

namespace VelreRa.Http
{
    /// <summary>
    /// What a connection to the server needs: where (WebService), who (Credentials) and how
    /// (proxy, default network credentials).
    /// </summary>
    public interface ILoginData
    {
        IWebService WebService { get; }
        Credentials Credentials { get; }
        IWebProxy Proxy { get; }
        bool UseDefaultCredentials { get; }
        /// <summary>
        /// Names one user on one server; user-specific settings are kept apart by it.
        /// </summary>
        string Id { get; }
    }
}
