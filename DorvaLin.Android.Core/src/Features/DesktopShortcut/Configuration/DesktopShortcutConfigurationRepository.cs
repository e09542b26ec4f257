/*
 * Lazily loads the desktop shortcut configuration from DesktopShortcut/config.json under the
 * Personal special folder and caches it in a static field. The first access after start, or after
 * Reload, reads and parses the file. Reload only drops the cache; nothing is read until the next
 * access.
 */
using System;
using System.IO;

namespace DorvaLin.Android.Core.Features.DesktopShortcut.Configuration
{
    public static class DesktopShortcutConfigurationRepository
    {
        private const string FILE_NAME = "config.json";
        private const string CONFIGURATION_DIRECTORY = "DesktopShortcut";

        /// <summary>
        /// Null means "not loaded yet".
        /// </summary>
        private static DesktopShortcutConfiguration _configuration;

        public static DesktopShortcutConfiguration Configuration
        {
            get
            {
                if (_configuration != null)
                {
                    return _configuration;
                }

                // If the parser returns null, the cache stays null and the next access reads the
                // file again.
                _configuration = LoadConfiguration();
                return _configuration;
            }
        }

        public static void Reload()
        {
            _configuration = null;
        }

        private static DesktopShortcutConfiguration LoadConfiguration()
        {
            return DesktopShortcutConfigurationParser.ParseConfigurationJson(LoadJson());
        }

        private static string LoadJson()
        {
            var path = GetConfigurationPath();
            // A missing file hands null to the parser instead of throwing.
            if (!File.Exists(path))
            {
                return null;
            }

            // FileShare.Read lets other readers open the file at the same time, while writers are
            // refused until it closes.
            using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (var streamReader = new StreamReader(fileStream))
            {
                return streamReader.ReadToEnd();
            }
        }

        private static string GetConfigurationPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), CONFIGURATION_DIRECTORY, FILE_NAME);
        }
    }
}
