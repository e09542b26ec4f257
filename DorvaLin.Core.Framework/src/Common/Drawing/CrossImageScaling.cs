/*
 * Stretch, aspect-fit or aspect-fill image scaling; Stretch is the default value.
 */
namespace DorvaLin.Core.Framework.Common.Drawing
{
    public enum CrossImageScaling
    {
        Stretch,

        AspectFit,
        AspectFill
    }
}
