namespace DorvaLin.Core.Base.Feature.DataProvider.BuildTypes
{
    /// <summary>
    /// Gives the build type that feature rules can check.
    /// </summary>
    public partial interface IBuildTypeProvider
    {
    }
}
