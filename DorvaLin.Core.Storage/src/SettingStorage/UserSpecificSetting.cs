/*
 * Scopes a setting to the logged-in user by putting the login id and an underscore before its id.
 * For example, login id 42 with id "offline" gives the key "42_offline". Without login data, every
 * read or write throws SessionNotInitializedException.
 */
using Newtonsoft.Json;
using DorvaLin.Core.Base.Setting;
using LorleRix.Backend.Interface;

namespace DorvaLin.Core.Storage.SettingStorage
{
    public class UserSpecificSetting<TValueType> : Setting<TValueType>
    {
        private readonly ISession _session;

        /// <summary>
        /// Makes the protected base id readable from outside.
        /// </summary>
        public string Id => base.Id;

        public UserSpecificSetting(ISession session, ISettingStorage settingStorage) : base(settingStorage)
        {
            _session = session;
        }

        protected override string CreateKeyPrefix()
        {
            if (_session.LoginData == null)
            {
                throw new SessionNotInitializedException();
            }

            return _session.LoginData.Id + "_";
        }

    }
}
