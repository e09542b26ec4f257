/*
 * Shared base for platform system services: subclasses supply file launching, exporting, sharing
 * and the actual URI opening, while this class validates and parses URLs before handing them to
 * PlatformOpenUri. Open failures are logged rather than thrown to the caller, and SetLanguage sets
 * the default UI culture for threads.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using VelreRa.Logging;
using VelreRa.Storage;

namespace DorvaLin.Core.DSL.ViewModel.Service
{
    public abstract class SystemServicesBase : ISystemServices
    {
        protected static readonly ILogger Logger = LogManager.Get<SystemServicesBase>();

        #region Custom file operations

        public abstract Task<bool> LaunchFileAsync(ICrossPlatformFile file, bool displayAppChooser = false, bool writable = false);
        public abstract Task<bool> LaunchFileForEditingAsync(ICrossPlatformFile file, bool displayAppChooser = false);
        public abstract Task<bool> ExportFileAsync(ICrossPlatformFile file, string filename = null);
        public abstract Task ShareFileAsync(ICrossPlatformFile file, string filename = null);

        #endregion

        #region Biz-centric operations

        public abstract Task ShareUriAsync(Uri uri);

        #endregion

        #region Platform-Specific open functions

        protected abstract void PlatformOpenUri(Uri uri);

        public void OpenUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
                return;

            try
            {
                // ParseUri may throw for input it cannot repair; the catch below logs that
                // together with any platform error.
                var uri = ParseUri(url);
                PlatformOpenUri(uri);
            }
            catch (Exception e)
            {
                Logger.Error($"Failed to open URL \"{url}\".", e);
            }
        }

        private Uri ParseUri(string url)
        {
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri))
                return uri;

            // Input that is not already an absolute URI is trimmed and, when it has no colon,
            // given the http scheme, so host/page becomes an absolute http address; input with a
            // colon is passed on unchanged and may throw.
            var eUrl = url.Trim();
            if (!eUrl.Contains(":"))
                eUrl = "http://" + eUrl;
            return new Uri(eUrl, UriKind.Absolute);
        }

        public void OpenUri(Uri uri)
        {
            if (uri == null)
                return;

            // Relative URIs are logged and dropped, so PlatformOpenUri only ever receives absolute
            // ones.
            if (!uri.IsAbsoluteUri)
            {
                Logger.Error($"Failed to open relative URI \"{uri}\".");
                return;
            }

            try
            {
                PlatformOpenUri(uri);
            }
            catch (Exception e)
            {
                Logger.Error($"Failed to open URI \"{uri}\".", e);
            }
        }

        #endregion

        #region Localization

        public virtual void SetLanguage(string language)
        {
            // An unknown culture name throws here and is not caught.
            CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo(language);
        }

        #endregion
    }
}
