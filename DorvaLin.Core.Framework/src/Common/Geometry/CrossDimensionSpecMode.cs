/*
 * Measure constraint modes: three unspecified variants, Exact and AtMost; plain Unspecified is the
 * default value.
 */
namespace DorvaLin.Core.Framework.Common.Geometry
{
    public enum CrossDimensionSpecMode
    {
        Unspecified,
        UnspecifiedWithBestFitDimension,
        UnspecifiedSmallestFit,

        Exact,

        AtMost
    }
}
