/*
 * Scans a barcode with the camera through the ZXing mobile scanner. IsAvailableAsync only reports
 * whether the device has a camera. ScanAsync first secures camera permission and rejects
 * split-screen mode on Android 7.0 and later. It then runs the scanner with options built from the
 * requested formats, waits for the scanner screen to leave the foreground, and returns the decoded
 * text. Cancellation surfaces as OperationCanceledException, while any other failure is wrapped in
 * BarcodeScannerException.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.Runtime;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Devices.Barcode;
using DorvaLin.Android.Core.Util;
using ZXing;
using ZXing.Mobile;
using System;
using Microsoft.Maui.ApplicationModel;
using BarcodeFormat = DorvaLin.Core.Framework.Common.Devices.Barcode.BarcodeFormat;

namespace DorvaLin.Android.Core.Platform
{
    public class BarcodeScanner : IBarcodeScanner
    {
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        public BarcodeScanner(IDeviceInfoProvider deviceInfoProvider)
        {
            _deviceInfoProvider = deviceInfoProvider;
        }

        public async Task<bool> IsAvailableAsync()
        {
            var result = await _deviceInfoProvider.HasCapabilityAsync(DeviceCapability.Camera);

            return result;
        }

        public async Task<string> ScanAsync(BarcodeFormat allowedFormats = BarcodeFormat.All, CancellationToken cancellationToken = default)
        {
            if (!await PermissionUtils.CheckAndRequestCameraPermissionAsync())
            {
                throw new BarcodeScannerPermissionException(Strings.ErrorMessageScanningNoCameraPermission);
            }

            // Multi-window mode exists from API level 24, so older versions skip the check.
            if (OperatingSystem.IsAndroidVersionAtLeast(24))
            {
                if (Microsoft.Maui.ApplicationModel.Platform.CurrentActivity?.IsInMultiWindowMode == true)
                {
                    throw new BarcodeScannerException(Strings.ErrorMessageScanningInSplitModeNotSupported);
                }
            }

            try
            {
                var scanner = new MobileBarcodeScanner
                {
                    UseCustomOverlay = false,
                    CancelButtonText = Strings.CancelButtonCaption,
                    FlashButtonText = Strings.BarcodeScannerFlashButtonCaption
                };

                // The registration cancels the running scanner when the token fires and is removed
                // when the block exits.
                using (cancellationToken.Register(() => scanner.Cancel()))
                {
                    var result = await scanner.Scan(CreateOptions(allowedFormats));
                    // Waiting here keeps the caller from continuing while the scanner activity may
                    // still be the current activity.
                    await WaitForBarcodeScannerToCloseAsync();
                    // The token is checked after the scanner closes, so a scan cancelled through
                    // it ends with OperationCanceledException instead of returning whatever result
                    // the scanner produced.
                    cancellationToken.ThrowIfCancellationRequested();
                    return result?.Text;
                }
            }
            catch (OperationCanceledException)
            {
                // Rethrown as is, so cancellation is not wrapped by the general handler below.
                throw;
            }
            catch (Exception ex)
            {
                throw new BarcodeScannerException(Strings.BarcodeScannerScanningFailedMessage, ex);
            }
        }

        private MobileBarcodeScanningOptions CreateOptions(BarcodeFormat allowedFormats)
        {
            return new MobileBarcodeScanningOptions
            {
                AutoRotate = false,
                PossibleFormats = ConvertFormats(allowedFormats)
            };
        }

        private IEnumerable<ZXing.BarcodeFormat> ConvertFormats(BarcodeFormat allowedFormats)
        {
            // All yields an empty sequence. Otherwise QrCode is the only flag mapped, so any other
            // flag contributes no format.
            if (allowedFormats.HasFlag(BarcodeFormat.All))
            {
                yield break;
            }

            if (allowedFormats.HasFlag(BarcodeFormat.QrCode))
            {
                yield return ZXing.BarcodeFormat.QR_CODE;
            }
        }

        private async Task WaitForBarcodeScannerToCloseAsync()
        {
            // Polls up to 20 times at 250 ms, so it gives up after about 5 seconds even if the
            // scanner activity is still current.
            for (var attemptCount = 0; attemptCount < 20; attemptCount++)
            {
                // Check if scanner is closed, but wait for a short amount of time otherwise, because the scanner might not be
                // in control on Platform.CurrentActivity yet.
                if (!(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity is ZxingActivity))
                {
                    return;
                }

                await Task.Delay(250);
            }
        }
    }
}
