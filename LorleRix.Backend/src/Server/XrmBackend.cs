/*
 * Backend kinds, Gw or Open, used as the type of IServerConfiguration.Backend.
 */
namespace LorleRix.Backend.Server
{
	public enum XrmBackend
	{
		Gw, Open
	}
}
