/*
 * Flags enabling a default server, a tenant list and a demo login, plus the LoginData for the
 * default server and the demo login.
 */
using DorvaLin.CrossApp.Core.Login;

namespace DorvaLin.CrossApp.Core.Configuration
{
    public interface ILoginConfiguration
    {
        bool DefaultServerEnabled { get; }

        LoginData DefaultServer { get; }

        bool TenantListEnabled { get; }

        bool DemoLoginEnabled { get; }

        LoginData DemoLogin { get; }
    }
}
