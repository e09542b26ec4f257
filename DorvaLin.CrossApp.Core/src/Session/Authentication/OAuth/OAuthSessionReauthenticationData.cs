namespace DorvaLin.CrossApp.Core.Session.Authentication.OAuth
{
    /// <summary>
    /// OAuth session reauthentication data.
    /// </summary>
    public class OAuthSessionReauthenticationData : ISessionReauthenticationData
    {
        /// <summary>
        /// Gets the refresh token.
        /// </summary>
        /// <value>
        /// The refresh token.
        /// </value>
        public string RefreshToken { get; }

        /// <summary>
        /// Gets the tenant.
        /// </summary>
        /// <value>
        /// The tenant.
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
        /// Gets a value indicating whether this instance should be invalidated remotely.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance should be invalidated remotely; otherwise, <c>false</c>.
        /// </value>
        public bool InvalidatedRemotely { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="OAuthSessionReauthenticationData" /> class.
        /// </summary>
        /// <param name="refreshToken">The refresh token.</param>
        /// <param name="tenant">The tenant.</param>
        /// <param name="username">The username.</param>
        /// <param name="invalidatedRemotely">If set to <c>true</c> [invalidated remotely].</param>
        public OAuthSessionReauthenticationData(string refreshToken, string tenant, string username,
            bool invalidatedRemotely)
        {
            // Tenant and Username are kept as given and may be null, while RefreshToken is never
            // null, so readers can test it for emptiness without a null check.
            Tenant = tenant;
            Username = username;
            // A missing refresh token becomes an empty string, so callers should treat empty as
            // "no token" rather than testing for null.
            RefreshToken = refreshToken ?? string.Empty;
            InvalidatedRemotely = invalidatedRemotely;
        }
    }
}
