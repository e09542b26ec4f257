using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Plugin.CurrentActivity;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Devices.Barcode;
using BarcodeFormat = DorvaLin.Core.Framework.Common.Devices.Barcode.BarcodeFormat;
using IOOperationCanceledException = System.OperationCanceledException;
using ZXingResult = ZXing.Result;
using ZXingMobileBarcodeScanner = ZXing.Mobile.MobileBarcodeScanner;
using ZXingMobileBarcodeScanningOptions = ZXing.Mobile.MobileBarcodeScanningOptions;

namespace DorvaLin.Android.Core.Features.BarcodeScanner;

/// <summary>
/// Scans one barcode through the device camera and returns its text, or null when there is no
/// result.
/// </summary>
public class BarcodeScanner : IBarcodeScanner
{
    private readonly IDeviceInfoProvider _deviceInfoProvider;

    public BarcodeScanner(IDeviceInfoProvider deviceInfoProvider)
    {
        _deviceInfoProvider = deviceInfoProvider;
    }

    public async Task<bool> IsAvailableAsync()
    {
        // Returns true if a camera is available.
        return await _deviceInfoProvider.HasCapabilityAsync(DeviceCapability.Camera);
    }

    public async Task<string> ScanAsync(BarcodeFormat allowedFormats = BarcodeFormat.All, CancellationToken cancellationToken = default)
    {
        // Permission is requested before the split-screen check, so the prompt can appear even
        // when scanning will then be refused.
        bool hasPermission = await CheckCameraPermissionAsync();

        if (!hasPermission)
        {
            throw new BarcodeScannerPermissionException(Strings.BarcodeScannerNoCameraPermissionMessage);
        }

        // On Android 7 and later (api level >= 24), the Barcode Scanner Plugin will crash in split screen mode (multi window mode) since
        // it calls this.startForegroundService internally. This method is not supported in split screen mode.
        //
        // We therefore check if multi window mode is active before trying to use the barcode scanner.
        if (Build.VERSION.SdkInt >= BuildVersionCodes.N && CrossCurrentActivity.Current.Activity.IsInMultiWindowMode)
        {
            throw new BarcodeScannerException(Strings.BarcodeScannerScanningInSplitModeNotSupportedMessage, null);
        }

        try
        {
            ZXingMobileBarcodeScanner scanner = new()
            {
                UseCustomOverlay = false,
                CancelButtonText = Strings.CancelButtonCaption,
                FlashButtonText = Strings.BarcodeScannerFlashButtonCaption
            };

            // Firing the token closes the scanner screen; disposing the registration keeps the
            // callback from reaching this scanner after the scan ends.
            CancellationTokenRegistration cancellationTokenRegistration = cancellationToken.Register(scanner.Cancel);

            using (cancellationTokenRegistration)
            {
                ZXingResult zxingResult = await scanner.Scan(CreateOptions(allowedFormats));
                // A cancellation that arrives while the scan is finishing still ends as
                // cancellation, so no result is returned after the caller gave up.
                cancellationToken.ThrowIfCancellationRequested();

                return zxingResult?.Text;
            }
        }
        catch (IOOperationCanceledException)
        {
            // Cancellation is rethrown as is so callers can tell it apart from scanner errors,
            // which the next handler wraps.
            throw;
        }
        catch (Exception exception)
        {
            throw new BarcodeScannerException(Strings.BarcodeScannerScanningFailedMessage, exception);
        }
    }

    /// <summary>
    /// The user is prompted only when permission is not already granted; any status other than
    /// Granted after the request counts as refused.
    /// </summary>
    private async Task<bool> CheckCameraPermissionAsync()
    {
        PermissionStatus status = await CrossPermissions.Current.CheckPermissionStatusAsync<CameraPermission>();

        if (status != PermissionStatus.Granted)
        {
            // Permission was not yet granted, request it.
            status = await CrossPermissions.Current.RequestPermissionAsync<CameraPermission>();
        }

        return status == PermissionStatus.Granted;
    }

    private ZXingMobileBarcodeScanningOptions CreateOptions(BarcodeFormat allowedFormats)
    {
        return new ZXingMobileBarcodeScanningOptions
        {
            AutoRotate = false,
            PossibleFormats = ConvertFormats(allowedFormats)
        };
    }

    private IEnumerable<ZXing.BarcodeFormat> ConvertFormats(BarcodeFormat allowedFormats)
    {
        // A value holding every bit of All yields no formats at all, even if QrCode is also set.
        if (allowedFormats.HasFlag(BarcodeFormat.All))
        {
            yield break;
        }

        // QrCode is the only format mapped here, so other flags without All add nothing.
        if (allowedFormats.HasFlag(BarcodeFormat.QrCode))
        {
            yield return ZXing.BarcodeFormat.QR_CODE;
        }
    }
}
