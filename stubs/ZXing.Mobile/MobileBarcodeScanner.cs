// Stand-in for ZXing.Net.Mobile's scanner screen: the host has no camera, so Scan ends at once with no result (null),
// as when the user leaves the screen; Cancel ends a running scan the same way.
using System.Collections.Generic;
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
            // No camera delivers a frame on the host, so the screen closes without a result.
            _scan.TrySetResult(null);
            return _scan.Task;
        }

        public void Cancel()
        {
            _scan?.TrySetResult(null);
        }
    }
}
