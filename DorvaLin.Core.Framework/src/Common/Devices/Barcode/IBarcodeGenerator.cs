/*
 * Turns a content string into a BarcodeSvg.
 */
namespace DorvaLin.Core.Framework.Common.Devices.Barcode
{
    public interface IBarcodeGenerator
    {
        BarcodeSvg Generate(string content);
    }
}
