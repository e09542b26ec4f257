/*
 * How a dimension is requested: unspecified, exact or as a ratio; Unspecified is the default
 * value.
 */
namespace DorvaLin.Core.Framework.Common.Geometry
{
    public enum CrossDimensionRequestMode
    {
        Unspecified,
        Exact,
        Ratio
    }
}
