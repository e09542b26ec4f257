/*
 * Exposes the server's backend kind, its product and the default REST path.
 */
namespace LorleRix.Backend.Server.Configuration
{
	public interface IServerConfiguration
	{
		XrmBackend Backend { get; }
		XrmProduct Product { get; }
		string DefaultRestPath { get; }
	}
}
