/*
 * A log manager that hands out one shared NullLogger for every context and does nothing on export
 * or flush.
 */
using System.Threading.Tasks;
using VelreRa.Storage;

namespace VelreRa.Logging
{
  public class NullPlatformLogManager : IPlatformLogManager
  {
    private readonly ILogger _logger = new NullLogger();

    public ILogger GetLogger(string contextName)
    {
      return _logger;
    }

    public Task ExportLogsAsync(IStorageProvider storageProvider)
    {
      return Task.FromResult(0);
    }

    public void Flush()
    {
    }
  }
}
