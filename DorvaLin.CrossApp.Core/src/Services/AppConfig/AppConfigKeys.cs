/*
 * Configuration key strings for server host, SSL, port, tenant and username, each carrying the
 * same prefix.
 */
namespace DorvaLin.CrossApp.Core.Services.AppConfig
{
    public static class AppConfigKeys
    {
        public const string ServerHost = "xm_serverHost";

        public const string Ssl = "xm_serverSsl";

        public const string Port = "xm_serverPort";

        public const string Tenant = "xm_tenant";

        public const string Username = "xm_username";
    }
}
