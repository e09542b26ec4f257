/*
 * Reports which RestApi values are supported and the path each one uses.
 */
namespace LorleRix.Backend.Rest
{
	public interface IRestSessionController
	{
		bool Supports(RestApi restApi);
		string GetPath(RestApi restApi);
	}
}
