/*
 * Reports a fixed native distribution list type and does not treat empty types as the default
 * type.
 */
namespace LorleRix.Backend.Services.DistributionLists
{
	public class OpenBackendDistributionListHandler : IBackendDistributionListHandler
	{
		public bool AssumeEmptyTypeAsDefaultType => false;

		public string NativeDistributionListType => "TortaVel";
	}
}
