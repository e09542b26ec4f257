/*
 * Signals access to a user-specific setting while the session has no login data.
 */
using System;

namespace DorvaLin.Core.Storage.SettingStorage
{
    public class SessionNotInitializedException : Exception
    {
        public SessionNotInitializedException() { }
    }
}
