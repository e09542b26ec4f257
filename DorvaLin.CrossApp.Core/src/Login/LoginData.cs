/*
 * Holds one set of login values and is created only through the nested builder, since the
 * constructor is private. A null tenant, username or password means the value was not given, which
 * the Contains properties report. An empty string counts as given. The immutable,
 * skip-login-security and temporary flags all start false and are switched on only by the
 * builder's methods. Build copies the builder's current state into a new instance, so a built
 * object keeps its values even if the builder is changed and built again.
 */
namespace DorvaLin.CrossApp.Core.Login
{
    /// <summary>
    /// Values to log in with (server address and, where given, tenant, username and password),
    /// from a preset, a login link, a QR code or the last session. Contains* tells whether a value
    /// was given at all; Immutable ones are not to be edited by the user.
    /// </summary>
    public class LoginData
    {
        public string ServerAddress { get; }
        public string Tenant { get; private set; }
        public string Username { get; private set; }
        public string Password { get; private set; }

        /// <summary>
        /// The test is against null, not empty: WithTenant("") makes ContainsTenant true.
        /// </summary>
        public bool ContainsTenant => Tenant != null;
        public bool ContainsUsername => Username != null;
        public bool ContainsPassword => Password != null;

        public bool Immutable { get; private set; }
        public bool SkipLoginSecurity { get; private set; }
        public bool Temporary { get; private set; }

        private LoginData(string serverAddress)
        {
            ServerAddress = serverAddress;
        }

        public class Builder
        {
            /// <summary>
            /// The working instance the builder fills. It is never handed out, because Build
            /// returns a copy.
            /// </summary>
            private readonly LoginData _loginData;

            public Builder(string serverAddress)
            {
                _loginData = new LoginData(serverAddress);
            }

            /// <summary>
            /// Each With method overwrites any earlier value and returns the same builder for
            /// chaining. Passing null makes the value count as not given again.
            /// </summary>
            public Builder WithTenant(string tenant)
            {
                _loginData.Tenant = tenant;
                return this;
            }

            public Builder WithUsername(string username)
            {
                _loginData.Username = username;
                return this;
            }

            public Builder WithPassword(string password)
            {
                _loginData.Password = password;
                return this;
            }

            /// <summary>
            /// The flag methods only switch flags on; no builder method switches one back off.
            /// </summary>
            public Builder MakeImmutable()
            {
                _loginData.Immutable = true;
                return this;
            }

            public Builder SkipLoginSecurity()
            {
                _loginData.SkipLoginSecurity = true;
                return this;
            }

            public Builder MakeTemporary()
            {
                _loginData.Temporary = true;
                return this;
            }

            public LoginData Build()
            {
                // A fresh copy, so later calls on this builder don't reach login data already
                // built.
                var loginData = new LoginData(_loginData.ServerAddress)
                {
                    Tenant = _loginData.Tenant,
                    Username = _loginData.Username,
                    Password = _loginData.Password,
                    Immutable = _loginData.Immutable,
                    SkipLoginSecurity = _loginData.SkipLoginSecurity,
                    Temporary = _loginData.Temporary
                };
                return loginData;
            }
        }
    }
}
