/*
 * Blank control whose only setting is a CrossDimension height.
 */
using DorvaLin.Core.Framework.Common.Geometry;

namespace DorvaLin.Core.Framework.Common.Controls.Standard
{
    public interface ICrossSpacerControl : ICrossControl
    {
        CrossDimension Height { get; set; }
    }
}
