/*
 * Produces QR codes as SVG text. The constructor sets up one ZXing SVG writer for QR format with
 * UTF-8 content and no margin, and each Generate call encodes the given string with it and wraps
 * the markup in a BarcodeSvg.
 */
using Android.Graphics;
using AndroidX.Core.Graphics;
using DorvaLin.Core.Framework.Common.Devices.Barcode;
using ZXing;
using ZXing.Common;
using ZXing.Mobile;
using static ZXing.Rendering.SvgRenderer;
using EncodingOptions = ZXing.Common.EncodingOptions;
using BarcodeFormat = ZXing.BarcodeFormat;

namespace DorvaLin.Android.Core.Platform
{
    public class BarcodeGenerator : IBarcodeGenerator
    {
        private readonly BarcodeWriterSvg _barcodeWriter;

        public BarcodeSvg Generate(string content)
        {
            var barcodeContent = _barcodeWriter.Write(content);

            return new BarcodeSvg(barcodeContent.ToString());
        }

        public BarcodeGenerator()
        {
            // PureBarcode renders only the symbol, without the encoded text printed beneath it,
            // and Margin 0 drops the blank border around it.
            _barcodeWriter = new BarcodeWriterSvg()
            {
                Format = BarcodeFormat.QR_CODE,
                Options = new EncodingOptions
                {
                    PureBarcode    = true,
                    Margin         = 0,
                    Hints          = { { EncodeHintType.CHARACTER_SET, "UTF-8" } }
                }
            };
        }
    }
}
