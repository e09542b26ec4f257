/*
 * Product kinds Gw, TortaVel and PIA, used as the type of IServerConfiguration.Product.
 */
namespace LorleRix.Backend.Server
{
	public enum XrmProduct
	{
		Gw, TortaVel, PIA
	}
}
