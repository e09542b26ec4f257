/*
 * Gives a Color for a decimal value and exposes the StartValue and EndValue bounds of its range.
 */
using DorvaLin.Core.Base.Resource;

namespace DorvaLin.Core.Framework.Common.Drawing.Colors
{
    public interface IColorInterpolator
    {
        decimal StartValue { get; }
        decimal EndValue { get; }

        Color ColorAt(decimal value);
    }
}
