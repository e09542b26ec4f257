/*
 * Hands out loggers by context name, exports logs to a storage provider, and flushes.
 */
using System.Threading.Tasks;
using VelreRa.Storage;

namespace VelreRa.Logging
{
    public interface IPlatformLogManager
    {
        ILogger GetLogger(string contextName);

        Task ExportLogsAsync(IStorageProvider storageProvider);

        void Flush();
    }
}
