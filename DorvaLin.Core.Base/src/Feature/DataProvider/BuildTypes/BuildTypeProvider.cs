/*
 * Provider that always reports Release, fixed when the object is constructed.
 */
namespace DorvaLin.Core.Base.Feature.DataProvider.BuildTypes
{
	public class BuildTypeProvider : IBuildTypeProvider
	{
		public BuildType BuildType { get; } = BuildType.Release;
	}
}
