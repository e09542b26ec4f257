/*
 * Constant path and parameter key strings for login links, covering server address, tenant,
 * username, password, skipSecurity and temporary.
 */
namespace DorvaLin.CrossApp.Core.Login
{
    public static class LoginLinkConstants
    {
        public const string Path = "login";

        public const string ParameterKeyServerAddress = "serverAddress";

        public const string ParameterKeyTenant = "tenant";

        public const string ParameterKeyUsername = "username";

        public const string ParameterKeyPassword = "password";

        public const string ParameterKeySkipSecurity = "skipSecurity";

        public const string ParameterKeyTemporary = "temporary";
    }
}
