// Stand-in for ZXing.Net.Mobile's scanner screen: the host's camera sees only the picture that the host picked
// (Android.App.OtherApps), which Scan decodes with ZXing.Net, once; without one, Scan ends at once with no result (null),
// as when the user leaves the screen; Cancel ends a running scan the same way.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public bool AutoRotate { get; set; }

        public IEnumerable<BarcodeFormat> PossibleFormats { get; set; }
    }

    public class MobileBarcodeScanner
    {
        TaskCompletionSource<Result> _scan;

        public bool UseCustomOverlay { get; set; }

        public string CancelButtonText { get; set; }

        public string FlashButtonText { get; set; }

        public Task<Result> Scan(MobileBarcodeScanningOptions options)
        {
            _scan = new TaskCompletionSource<Result>();
            _scan.TrySetResult(global::Android.App.OtherApps.TakePicked() is string picture ? Decode(picture, options) : null);
            return _scan.Task;
        }

        public void Cancel()
        {
            _scan?.TrySetResult(null);
        }

        // The picture's pixels (ARGB, so BGRA bytes) as the camera frame; a picture without a code gives no result.
        static Result Decode(string picture, MobileBarcodeScanningOptions options)
        {
            var bitmap = global::Android.Graphics.BitmapFactory.DecodeFile(picture);
            if (bitmap == null)
            {
                return null;
            }
            var pixels = new int[bitmap.Width * bitmap.Height];
            bitmap.GetPixels(pixels, 0, bitmap.Width, 0, 0, bitmap.Width, bitmap.Height);
            var bytes = new byte[pixels.Length * 4];
            Buffer.BlockCopy(pixels, 0, bytes, 0, bytes.Length);
            var reader = new BarcodeReaderGeneric { AutoRotate = options?.AutoRotate ?? false };
            if (options?.PossibleFormats?.Any() == true)
            {
                reader.Options.PossibleFormats = options.PossibleFormats.ToList();
            }
            return reader.Decode(new RGBLuminanceSource(bytes, bitmap.Width, bitmap.Height, RGBLuminanceSource.BitmapFormat.BGRA32));
        }
    }
}
