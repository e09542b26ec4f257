namespace DorvaLin.CrossApp.Core.Session.Authentication.Basic
{
    using System;
    using LorleRix.Backend.Http.Authentication;
    using DorvaLin.Core.Base.Session;

    /// <summary>
    /// Basic session authentication.
    /// </summary>
    /// <seealso cref="ISessionAuthenticationWithPassword" />
    internal class BasicSessionAuthentication : ISessionAuthenticationWithPassword, ISessionServerPasswordVerifier
    {
        /// <summary>
        /// Parameter indicator for username.
        /// </summary>
        private const string PARAMETER_USERNAME = "username";

        /// <summary>
        /// Parameter indicator for password.
        /// </summary>
        private const string PARAMETER_PASSWORD = "password";

        /// <summary>
        /// The username.
        /// </summary>
        private readonly string _username;

        /// <summary>
        /// The password.
        /// </summary>
        private readonly string _password;

        /// <summary>
        /// Gets the authentication type.
        /// </summary>
        /// <value>
        /// The authentication type.
        /// </value>
        public SessionAuthenticationType Type => SessionAuthenticationType.Basic;

        /// <summary>
        /// Gets the HTTP authentication.
        /// </summary>
        /// <value>
        /// The HTTP authentication.
        /// </value>
        public IHttpAuthentication HttpAuthentication { get; }

        /// <summary>
        /// Gets the server password verifier if supported.
        /// </summary>
        /// <value>
        /// The server password verifier. If not, <c>null</c>.
        /// </value>
        public ISessionServerPasswordVerifier ServerPasswordVerifier => this;

        /// <summary>
        /// Indicates whether the verification is supported.
        /// </summary>
        /// <value>
        ///   <c>true</c> if supported; otherwise, <c>false</c>.
        /// </value>
        bool ISessionServerPasswordVerifier.Supported => true;

        /// <summary>
        /// Initializes a new instance of the <see cref="BasicSessionAuthentication" /> class.
        /// </summary>
        /// <param name="authenticationData">The authentication data.</param>
        public BasicSessionAuthentication(BasicSessionAuthenticationData authenticationData)
        {
            // The stored username already includes the tenant prefix, so the serialized form and
            // the HTTP credentials both carry "tenant/username".
            _username = CreateHttpUsername(authenticationData.Tenant, authenticationData.Username);
            _password = authenticationData.Password;
            HttpAuthentication = new BasicAuthentication(_username, _password);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BasicSessionAuthentication" /> class.
        /// </summary>
        /// <param name="serializedParameters">The serialized parameters.</param>
        /// <exception cref="ArgumentException">
        /// Missing username in parameters.
        /// or
        /// Missing password in parameters.
        /// </exception>
        public BasicSessionAuthentication(SerializedSessionParameters serializedParameters)
        {
            // Restoring from serialized parameters takes the stored username as it is, because it
            // already includes any tenant prefix; it is not combined with a tenant again.
            if (!serializedParameters.TryGetValue(PARAMETER_USERNAME, out _username))
            {
                // Both values must be present; a partial parameter set throws ArgumentException
                // instead of producing credentials with no username or password.
                throw new ArgumentException("Missing username in parameters.");
            }
            if (!serializedParameters.TryGetValue(PARAMETER_PASSWORD, out _password))
            {
                throw new ArgumentException("Missing password in parameters.");
            }
            HttpAuthentication = new BasicAuthentication(_username, _password);
        }

        /// <summary>
        /// Creates the HTTP username.
        /// </summary>
        /// <param name="tenant">The tenant.</param>
        /// <param name="username">The username.</param>
        private static string CreateHttpUsername(string tenant, string username)
        {
            // An empty or null tenant leaves the username unprefixed; for example, tenant "acme"
            // and user "bob" give "acme/bob".
            return string.IsNullOrEmpty(tenant) ? username : $"{tenant}/{username}";
        }

        /// <summary>
        /// Creates this instance reauthentication data.
        /// </summary>
        /// <param name="owner">The session owner.</param>
        /// <returns><see cref="ISessionReauthenticationData"/>.</returns>
        public ISessionReauthenticationData CreateReauthenticationData(ISessionOwner owner)
        {
            // When no username is held, one is built from the owner's database name and display
            // name and the flag is false; otherwise the stored username is reused and the flag is
            // true.
            return string.IsNullOrEmpty(_username)
                ? new BasicSessionReauthenticationData(CreateHttpUsername(owner.DatabaseName, owner.DisplayName), owner.DatabaseName, owner.DisplayName, false)
                : new BasicSessionReauthenticationData(_username, owner.DatabaseName, owner.DisplayName, true);
        }

        /// <summary>
        /// Verifies the specified password.
        /// </summary>
        /// <param name="password">The password that should be verified.</param>
        /// <returns>
        ///   <c>true</c> if the password is as expected on the server.
        ///   <c>false</c> if the password is incorrect.
        /// </returns>
        public bool Verify(string password)
        {
            // Comparison is ordinal and case-sensitive; a null stored password never verifies.
            return _password != null && _password.Equals(password);
        }

        /// <summary>
        /// Serializes this instance.
        /// </summary>
        /// <returns><see cref="SerializedSessionParameters"/>.</returns>
        public SerializedSessionParameters Serialize()
        {
            // The username is written with its tenant prefix, which is the form the
            // serialized-parameters constructor expects to read back.
            return new SerializedSessionParameters.Builder()
                .Set(PARAMETER_USERNAME, _username)
                .Set(PARAMETER_PASSWORD, _password)
                .Build();
        }
    }
}
