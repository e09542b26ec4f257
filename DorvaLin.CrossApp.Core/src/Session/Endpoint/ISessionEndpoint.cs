/*
 * Server endpoint: its original address, its REST Uri, an optional custom trust, and
 * serialization.
 */
using LorleRix.Backend.Http.ServerCertificates;

namespace DorvaLin.CrossApp.Core.Session.Endpoint
{
    public interface ISessionEndpoint
    {
        string OriginalAddress { get; }

        System.Uri RestUri { get; }

        ServerTrustConfiguration? CustomServerTrust { get; }

        SerializedSessionParameters Serialize();
    }
}
