/*
 * Gives the native distribution list type and whether an empty type counts as the default.
 */
namespace LorleRix.Backend.Services.DistributionLists
{
	public interface IBackendDistributionListHandler
	{
		bool AssumeEmptyTypeAsDefaultType { get; }
		string NativeDistributionListType { get; }
	}
}
