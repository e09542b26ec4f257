/*
 * Bundles what one session exposes: token, owner, server settings, setting storage, data and cache
 * folders and a password verifier, plus a Finished event and a Temporary flag.
 */
using System;
using VelreRa.Storage;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Base.Setting.Server;

namespace DorvaLin.Core.Base.Session
{
    public interface ISession
    {
        bool Temporary { get; }

        event EventHandler Finished;

        ISessionToken Token { get; }

        ISessionOwner Owner { get; }

        IServerSettings Settings { get; }

        ISettingStorage SettingStorage { get; }

        ICrossPlatformFolder DataFolder { get; }

        ICrossPlatformFolder CacheFolder { get; }

        ISessionServerPasswordVerifier ServerPasswordVerifier { get; }
    }
}
