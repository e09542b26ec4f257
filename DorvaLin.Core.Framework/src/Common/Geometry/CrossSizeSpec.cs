namespace DorvaLin.Core.Framework.Common.Geometry
{
    /// <summary>
    /// The width and height specs a container hands a child to measure against.
    /// </summary>
    public class CrossSizeSpec
    {
        public CrossSizeSpec(CrossDimensionSpec widthSpec, CrossDimensionSpec heightSpec)
        {
            WidthSpec = widthSpec;
            HeightSpec = heightSpec;
        }

        public CrossDimensionSpec WidthSpec { get; }

        public CrossDimensionSpec HeightSpec { get; }

        public override string ToString()
        {
            return $"{WidthSpec} / {HeightSpec}";
        }
    }
}
