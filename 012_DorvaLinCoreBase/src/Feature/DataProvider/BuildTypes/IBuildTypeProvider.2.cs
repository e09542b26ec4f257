namespace DorvaLin.Core.Base.Feature.DataProvider.BuildTypes
{
    /// <summary>
    /// Gives the build type that feature rules can check.
    /// </summary>
    public interface IBuildTypeProvider
    {
        BuildType BuildType { get; }
    }
}
