/*
 * Build kinds with values 1, 2 and 4; Test takes 2 implicitly.
 */
#pragma warning disable 1591

namespace DorvaLin.Core.Base.Feature.DataProvider.BuildTypes
{
    public enum BuildType
    {
        Release = 1, 
        Test,
        Debug = 4,
    }
}

#pragma warning restore 1591
