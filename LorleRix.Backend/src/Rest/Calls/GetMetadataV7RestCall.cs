using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    /// <summary>
    /// Metadata-RestCall ab 7.0 für XrmServer ab 7.0.
    /// </summary>
    [RestServerInterfaceVersion("v7.0")]
    public class GetMetadataV7RestCall : GetMetadataRestCall
    {
    }
}
