namespace DorvaLin.Core.Framework.Common.Geometry
{
    /// <summary>
    /// The width and height a widget asks its container for.
    /// </summary>
    public class CrossSizeRequest
    {
        public CrossSizeRequest(CrossDimensionRequest width, CrossDimensionRequest height)
        {
            Width = width;
            Height = height;
        }

        public CrossDimensionRequest Width { get; }

        public CrossDimensionRequest Height { get; }
    }
}
