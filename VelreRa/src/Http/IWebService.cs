namespace VelreRa.Http
{
    /// <summary>
    /// The server address: scheme (Ssl), host, port and the base path under which the service's
    /// calls lie, e.g. https://host:443/basepath/.
    /// </summary>
    public interface IWebService
    {
        string Host { get; set; }
        int Port { get; set; }
        bool Ssl { get; set; }
        string BasePath { get; }
    }

    /// <summary>
    /// Gives the web service that a login starts from; the caller fills in host, port and scheme.
    /// </summary>
    public interface IWebServiceProvider
    {
        IWebService CreateDefault();
    }

    /// <summary>
    /// Marks the web service of the single-sign-on (Windows authentication) endpoint.
    /// </summary>
    public interface IWindowsAuthenticationWebService : IWebService
    {
    }
}
