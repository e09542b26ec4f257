/*
 * Named font sizes with the explicit values 12, 14, 18 and 22, so casting one to int gives that
 * number.
 */
namespace DorvaLin.Core.Framework.Common.Drawing
{
    public enum CrossFontSize
    {
        Tiny = 12,
        Small = 14,
        Normal = 18,
        Large = 22
    }
}
