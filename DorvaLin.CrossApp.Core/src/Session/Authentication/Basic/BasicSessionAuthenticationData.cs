namespace DorvaLin.CrossApp.Core.Session.Authentication.Basic
{
    /// <summary>
    /// Basic session authentication data.
    /// </summary>
    public class BasicSessionAuthenticationData : ISessionAuthenticationData
    {
        /// <summary>
        /// Gets the tenant or <c>null</c>, if not tenanted.
        /// </summary>
        /// <value>
        /// The tenant or <c>null</c>, if not tenanted.
        /// </value>
        public string Tenant { get; }

        /// <summary>
        /// Gets the username.
        /// </summary>
        /// <value>
        /// The username.
        /// </value>
        public string Username { get; }

        /// <summary>
        /// Gets the password.
        /// </summary>
        /// <value>
        /// The password.
        /// </value>
        public string Password { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BasicSessionAuthenticationData" /> class.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        public BasicSessionAuthenticationData(string username, string password)
        {
            // Without a tenant, Tenant is an empty string rather than null, so it is never null.
            Tenant = string.Empty;
            // Null username and password become empty strings, so the properties are never null.
            Username = username ?? string.Empty;
            Password = password ?? string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BasicSessionAuthenticationData" /> class.
        /// </summary>
        /// <param name="tenant">The tenant.</param>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        public BasicSessionAuthenticationData(string tenant, string username, string password)
            : this(username, password)
        {
            // This runs after the two-argument constructor, so the tenant replaces the empty
            // default while the username and password keep their null-to-empty handling.
            Tenant = tenant ?? string.Empty;
        }
    }
}
