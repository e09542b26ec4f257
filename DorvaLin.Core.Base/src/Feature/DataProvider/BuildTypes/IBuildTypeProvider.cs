/*
 * Partial interface exposing the build type; other partial parts may add members.
 */
namespace DorvaLin.Core.Base.Feature.DataProvider.BuildTypes
{
	public partial interface IBuildTypeProvider
	{
		BuildType BuildType { get; }
	}
}
