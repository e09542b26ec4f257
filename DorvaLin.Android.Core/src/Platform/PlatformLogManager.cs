using System;
using System.IO;
using System.Threading.Tasks;
using VelreRa.Logging;
using VelreRa.Storage;
using DorvaLin.Core.Base;
using DorvaLin.Core.DSL.ViewModel.Service;
using NLog.Config;
using NLog.Targets;

namespace DorvaLin.Android.Core.Platform
{
    /// <summary>
    /// The app's log manager: every logger writes through NLog into one log file in the app's
    /// private files, and exporting the logs offers a copy of that file through the system share.
    /// </summary>
    public class PlatformLogManager : IPlatformLogManager
    {
        private const string LogFileName = "app.log";

        private readonly string _logFilePath;

        public PlatformLogManager()
        {
            _logFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "logs", LogFileName);

            var configuration = new LoggingConfiguration();
            var fileTarget = new FileTarget("file")
            {
                FileName = _logFilePath,
                Layout = "${longdate} ${level:uppercase=true} ${logger} ${message} ${exception:format=tostring}",
                ArchiveAboveSize = 1024 * 1024,
                MaxArchiveFiles = 1
            };
            configuration.AddRule(NLog.LogLevel.Debug, NLog.LogLevel.Fatal, fileTarget);
            NLog.LogManager.Configuration = configuration;
        }

        public ILogger GetLogger(string contextName)
        {
            return new Logger(() => NLog.LogManager.GetLogger(contextName));
        }

        public async Task ExportLogsAsync(IStorageProvider storageProvider)
        {
            Flush();

            // The share takes a file of the app's own folders, so the log is copied there first.
            var exportFile = storageProvider.TempFolder.GetFile(LogFileName);
            await storageProvider.TempFolder.EnsureExistsAsync();
            using (var logStream = new FileStream(_logFilePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
            {
                await exportFile.WriteStreamAsync(logStream);
            }

            await IOC.Resolve<ISystemServices>().ShareFileAsync(exportFile, LogFileName);
        }

        public void Flush()
        {
            NLog.LogManager.Flush();
        }
    }
}
