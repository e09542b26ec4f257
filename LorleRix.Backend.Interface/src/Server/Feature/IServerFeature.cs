/*
 * Exposes a single server capability as an availability flag.
 */
using LorleRix.Backend.Interface.Server.Provider;

namespace LorleRix.Backend.Interface.Server.Feature
{
    public interface IServerFeature
    {
        bool IsAvailable { get; }
    }
}
