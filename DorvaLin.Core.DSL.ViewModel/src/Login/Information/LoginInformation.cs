/*
 * Holds login settings that cannot change after construction. Strings default to empty, Port
 * defaults to null and Ssl defaults to true.
 */
namespace DorvaLin.Core.DSL.ViewModel.Login.Information
{
    public class LoginInformation : ILoginInformation
    {
        public string Username { get; }

        public string Password { get; }

        public string Server { get; }

        public string Tenant { get; }

        /// <summary>
        /// Null leaves the port unset.
        /// </summary>
        public int? Port { get; }

        public bool Ssl { get; }

        public LoginInformation(string username = "", string password = "", string server = "", string tenant = "", int? port = null, bool ssl = true)
        {
            Username = username;
            Password = password;
            Server = server;
            Tenant = tenant;
            Port = port;
            Ssl = ssl;
        }
    }
}
