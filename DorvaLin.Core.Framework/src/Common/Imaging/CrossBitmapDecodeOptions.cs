/*
 * Decode settings: optional maximum width and height, a display-scaling switch and an optional
 * tint colour.
 */
using VelreRa.Storage;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Geometry;

namespace DorvaLin.Core.Framework.Common.Imaging
{
    public struct CrossBitmapDecodeOptions 
    {
        public CrossDimension? MaxWidth { get; set; }
        public CrossDimension? MaxHeight { get; set; }
        public bool ScaleToDisplay { get; set; }
        public Color? TintColor { get; set; }
        
    }
}
