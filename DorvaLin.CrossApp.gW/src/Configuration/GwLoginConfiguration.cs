/*
 * Fixed login options: no preset server, a tenant list, and a built-in demo login.
 */
using DorvaLin.CrossApp.Core.Configuration;
using DorvaLin.CrossApp.Core.Login;

namespace DorvaLin.CrossApp.gW.Configuration
{
    public class GwLoginConfiguration : ILoginConfiguration
    {
        public bool DefaultServerEnabled => false;

        public LoginData DefaultServer => null;

        public bool TenantListEnabled => true;

        public bool DemoLoginEnabled => true;

        /// <summary>
        /// Built once per instance; the builder marks the data immutable and calls
        /// SkipLoginSecurity before Build.
        /// </summary>
        public LoginData DemoLogin { get; } = new LoginData.Builder("https://demo.vendor.example")
            .WithUsername("Erika Muster")
            .WithTenant("")
            .WithPassword("")
            .MakeImmutable()
            .SkipLoginSecurity()
            .Build();
    }
}
