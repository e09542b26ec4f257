/*
 * One server capability, read through its IsAvailable flag.
 */
namespace LorleRix.Backend.Server.Feature
{
	public interface IServerFeature
	{
		bool IsAvailable { get; }
	}
}
