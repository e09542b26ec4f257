/*
 * Gives the login screen fixed options: a default server entry and a demo login, both enabled,
 * with the tenant list off. Both LoginData values are built once per instance from the same
 * address constant and frozen by MakeImmutable.
 */
using DorvaLin.CrossApp.Core.Configuration;
using DorvaLin.CrossApp.Core.Login;

namespace DorvaLin.CrossApp.TortaVel.Configuration
{
    /// <summary>
    /// TortaVel-spezifische Konfigurationsklasse für die Login-Seite.
    /// Steuert z.B. die Buttons rechts und links (z.B. Demo/TENANTEN-Button)
    /// </summary>
    public class TortaVelLoginConfiguration : ILoginConfiguration
    {
        private const string DEFAULT_SERVER_ADDRESS = "https://login.product.example";

        public bool DefaultServerEnabled => true;

        public bool TenantListEnabled => false;

        public bool DemoLoginEnabled => true;

        public LoginData DefaultServer { get; } = new LoginData.Builder(DEFAULT_SERVER_ADDRESS)
            .MakeImmutable()
            .Build();

        /// <summary>
        /// Differs from DefaultServer only in its preset tenant, user and password fields and in
        /// calling SkipLoginSecurity before Build.
        /// </summary>
        public LoginData DemoLogin { get; } = new LoginData.Builder(DEFAULT_SERVER_ADDRESS)
            .WithTenant("sandbox100")
            .WithUsername("Demo User")
            .WithPassword("")
            .MakeImmutable()
            .SkipLoginSecurity()
            .Build();
    }
}
