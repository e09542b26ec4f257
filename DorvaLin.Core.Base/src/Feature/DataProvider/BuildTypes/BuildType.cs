/*
 * Build configurations a provider can report: Debug or Release.
 */
namespace DorvaLin.Core.Base.Feature.DataProvider.BuildTypes
{
	public enum BuildType
	{
		Debug,
		Release
	}
}
