namespace DorvaLin.Core.Framework.Common.Devices.Barcode
{
    /// <summary>
    /// A barcode rendered as SVG text.
    /// </summary>
    public class BarcodeSvg
    {
        public BarcodeSvg(string content)
        {
            Content = content;
        }

        public string Content { get; }
    }
}
