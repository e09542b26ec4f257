/*
 * Exposes a single ServerType value, either Gw or Open.
 */
namespace LorleRix.Backend.Interface.Server.Provider
{
    public interface IServerTypeProvider
    {
        ServerType ServerType { get; }
    }
}
