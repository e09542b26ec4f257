/*
 * Base for login information repositories. Subclasses supply the demo and first-time login data,
 * and IsDemoAccount checks whether a server and tenant match the demo account.
 */
namespace DorvaLin.Core.DSL.ViewModel.Login.Information
{
    using System;

    public abstract class LoginInformationRepositoryBase : ILoginInformationRepository
    {
        public abstract ILoginInformation Demo { get; }

        public abstract ILoginInformation FirstTime { get; }

        public bool IsDemoAccount(string server, string tenant)
        {
            // Both the tenant and the server must match the demo values.
            return RepresentSameString(Demo.Tenant, tenant) && RepresentSameString(Demo.Server, server);
        }

        /// <summary>
        /// Null, empty and whitespace-only strings count as equal. Other values are trimmed and
        /// compared ignoring case under the current culture. For example, " Demo " and "demo"
        /// match, null and "  " match, but null and "x" do not.
        /// </summary>
        private static bool RepresentSameString(string a, string b)
        {
            if (string.IsNullOrWhiteSpace(a) && string.IsNullOrWhiteSpace(b))
            {
                return true;
            }

            var demo = a?.Trim();
            var other = b?.Trim();
            return string.Equals(demo, other, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
