/*
 * Scans a QR code with the device barcode scanner and turns its text into LoginData. The text is
 * first parsed as a JSON object carrying serverAddress plus optional sslActive, port, username and
 * databaseOrTenant. If it is not valid JSON, it is parsed as a link using the app's protocol
 * scheme with host "login" and query parameters. Unparseable content surfaces as ArgumentException
 * and a camera permission failure as UnauthorizedAccessException. Other failures are logged, may
 * show an error dialog, and yield null.
 */
using VelreRa.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Devices.Barcode;
using DorvaLin.Core.Framework.Layout.Dialog;
using static DorvaLin.Core.Base.Resource.Strings.Strings;

namespace DorvaLin.CrossApp.Core.Login.QrCode
{
    public class LoginQrCodeService : ILoginQrCodeService
    {
        private static readonly ILogger Logger = LogManager.Get<LoginQrCodeService>();

        private readonly IFeatureSet _featureSet;
        private readonly IBarcodeScanner _barcodeScanner;
        private readonly IDialogManager _dialogManager;
        private readonly IAppSpecificStrings _appSpecificStrings;

        public LoginQrCodeService(IFeatureSet featureSet, IBarcodeScanner barcodeScanner, IDialogManager dialogManager,
            IAppSpecificStrings appSpecificStrings)
        {
            _featureSet = featureSet;
            _barcodeScanner = barcodeScanner;
            _dialogManager = dialogManager;
            _appSpecificStrings = appSpecificStrings;
        }

        public async Task<LoginData> ScanAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                var barcodeContent =
                    await _barcodeScanner.ScanAsync(BarcodeFormat.QrCode, cancellationToken).ConfigureAwait(false);

                // A null scan result returns null without any parsing.
                return barcodeContent != null ? ParseQrContent(barcodeContent) : null;
            }
            catch (ArgumentException)
            {
                // Parse errors are rethrown here, ahead of the catch-all below, so callers can
                // tell an unreadable code from a failed scan.
                throw;
            }
            catch (BarcodeScannerPermissionException)
            {
                // A permission failure becomes UnauthorizedAccessException for the caller, rather
                // than the null result that other scanner errors produce.
                throw new UnauthorizedAccessException("Cannot access the camera");
            }
            catch (BarcodeScannerException e)
            {
                Logger.Error("Scanning barcode code failed", e);

                // The dialog appears only when the scanner supplied a user-facing message; either
                // way the result is null.
                if (!string.IsNullOrEmpty(e.DisplayMessage))
                {
                    await _dialogManager.ShowDialogAsync(ErrorTitle, e.DisplayMessage).ConfigureAwait(false);
                }

                return null;
            }
            catch (Exception e)
            {
                Logger.Error("Scanning QR code failed", e);
                return null;
            }
        }

        public virtual async Task<bool> IsAvailableAsync()
        {
            // Short-circuits, so the scanner is not queried when the feature is unavailable.
            return _featureSet.QRCode.IsAvailable &&
                   await _barcodeScanner.IsAvailableAsync().ConfigureAwait(false);
        }

        private LoginData ParseQrContent(string qrContent)
        {
            try
            {
                // Non-JSON text throws JsonReaderException here, which sends it to the link parser
                // below.
                var jObject = JObject.Parse(qrContent);
                // The server address is built before anything else, so JSON without serverAddress
                // throws ArgumentException and is never retried as a link.
                var loginDataBuilder = new LoginData.Builder(BuildServerAddress(jObject));
                if (jObject.TryGetValue("username", StringComparison.OrdinalIgnoreCase, out var username))
                {
                    loginDataBuilder.WithUsername(username.Value<string>());
                }
                if (jObject.TryGetValue("databaseOrTenant", StringComparison.OrdinalIgnoreCase, out var database))
                {
                    loginDataBuilder.WithTenant(database.Value<string>());
                }
                // Only JSON-sourced data is built with MakeImmutable; link-sourced data is not.
                return loginDataBuilder.MakeImmutable().Build();
            }
            catch (JsonReaderException)
            {
                if (TryParseQrCodeLink(qrContent, out var loginData))
                {
                    return loginData;
                }
                throw new ArgumentException("Error parsing QR code");
            }
        }

        private bool TryParseQrCodeLink(string qrContent, out LoginData loginData)
        {
            loginData = null;
            LoginData.Builder loginDataBuilder = null;

            if (!Uri.TryCreate(qrContent, UriKind.Absolute, out var uri) ||
                !uri.Scheme.Equals(_appSpecificStrings.ProtocolScheme, StringComparison.OrdinalIgnoreCase) ||
                !uri.Host.Equals("login", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            var query = uri.Query;
            // Uri.Query keeps the leading '?', which is stripped so the first key compares
            // correctly.
            if (query.StartsWith("?", StringComparison.Ordinal))
            {
                query = query.Remove(0, 1);
            }

            var queryParameters = query.Split('&');

            foreach (var queryParameter in queryParameters)
            {
                // The first pass looks only for serverAddress, which is required to create the
                // builder. The first well-formed occurrence is used, and an empty value rejects
                // the whole link.
                if (TryParseParameterKeyAndValue(queryParameter, out var key, out var value) &&
                    key.Equals("serverAddress", StringComparison.OrdinalIgnoreCase))
                {
                    if (string.IsNullOrEmpty(value))
                    {
                        return false;
                    }

                    loginDataBuilder = new LoginData.Builder(value);
                    break;
                }
            }

            if (loginDataBuilder == null)
            {
                return false;
            }

            // The second pass applies the remaining parameters in query order; malformed pairs,
            // unknown keys and serverAddress itself are skipped.
            foreach (var queryParameter in queryParameters)
            {
                if (!TryParseParameterKeyAndValue(queryParameter, out var key, out var value))
                {
                    continue;
                }

                if (key.Equals("tenant", StringComparison.OrdinalIgnoreCase))
                {
                    loginDataBuilder.WithTenant(value);
                }
                else if (key.Equals("username", StringComparison.OrdinalIgnoreCase))
                {
                    loginDataBuilder.WithUsername(value);
                }
                else if (key.Equals("password", StringComparison.OrdinalIgnoreCase))
                {
                    loginDataBuilder.WithPassword(value);
                }
                else if (key.Equals("skipSecurity", StringComparison.OrdinalIgnoreCase) &&
                         value.Equals("true", StringComparison.OrdinalIgnoreCase))
                {
                    loginDataBuilder.SkipLoginSecurity();
                }
                else if (key.Equals("temporary", StringComparison.OrdinalIgnoreCase) &&
                         value.Equals("true", StringComparison.OrdinalIgnoreCase))
                {
                    loginDataBuilder.MakeTemporary();
                }
            }

            loginData = loginDataBuilder.Build();
            return true;
        }

        private bool TryParseParameterKeyAndValue(string parameter, out string key, out string value)
        {
            key = null;
            value = null;

            // Splitting on every '=' rejects a value with a raw '=': "a=b=c" gives three parts and
            // returns false. An encoded %3D still yields two parts and is decoded below.
            var keyAndValuesThatBelongTogether = parameter.Split('=');
            if (keyAndValuesThatBelongTogether.Length != 2)
            {
                return false;
            }

            key = keyAndValuesThatBelongTogether[0];
            // Only the value is URL-decoded, so "+" becomes a space and %XX sequences are
            // expanded; the key is compared exactly as written.
            value = WebUtility.UrlDecode(keyAndValuesThatBelongTogether[1]);
            return true;
        }

        private string BuildServerAddress(JObject jObject)
        {
            var serverAddress = string.Empty;

            // A missing or empty sslActive adds no scheme, leaving a bare host.
            if (jObject.TryGetValue("sslActive", StringComparison.OrdinalIgnoreCase, out var sslActive) &&
                !string.IsNullOrEmpty(sslActive.Value<string>()))
            {
                serverAddress += sslActive.Value<bool>() ? "https://" : "http://";
            }

            if (jObject.TryGetValue("serverAddress", StringComparison.OrdinalIgnoreCase, out var serverAddressValue) &&
                !string.IsNullOrEmpty(serverAddressValue.Value<string>()))
            {
                serverAddress += serverAddressValue;
            }
            else
            {
                // This ArgumentException passes through ParseQrContent's JsonReaderException
                // handler and is rethrown by ScanAsync.
                throw new ArgumentException("QR code does not contain a server address");
            }

            if (jObject.TryGetValue("port", StringComparison.OrdinalIgnoreCase, out var port) &&
                !string.IsNullOrEmpty(port.Value<string>()))
            {
                // The port is converted to int, so a numeric string such as "8080" is accepted as
                // well as a number.
                serverAddress += $":{port.Value<int>()}";
            }

            return serverAddress;
        }
    }
}
