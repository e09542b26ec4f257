using System;
using System.Threading.Tasks;
using VelreRa.Storage;

namespace VelreRa.Logging
{
  /// <summary>
  /// Defaults to a silent manager, so logging works even when nothing is configured.
  /// </summary>
  public static class LogManager
  {
    /// <summary>
    /// Allows to override the default platform logger instantiation with custom implementation.
    /// Useful for create unit tests
    /// </summary>
    public static IPlatformLogManager PlatformLogManager { private get; set; } = new NullPlatformLogManager();

    /// <summary>
    /// Gets an instance of <see cref="ILogger"/> implementation using logger context name.
    /// This method is thread safe.
    /// </summary>
    public static ILogger Get(string contextName)
    {
      return PlatformLogManager.GetLogger(contextName);
    }

    /// <summary>
    /// Gets an instance of <see cref="ILogger"/> implementation using a generic type as context name.
    /// This method is thread safe.
    /// </summary>
    public static ILogger Get<T>()
    {
      // Uses the short type name without namespace, so types with the same name in different
      // namespaces share a context.
      return PlatformLogManager.GetLogger(typeof(T).Name);
    }

    public static async Task ExportLogsAsync(IStorageProvider storageProvider)
    {
      // Export is delegated in full to the current manager, and the silent default completes
      // without writing anything.
      await PlatformLogManager.ExportLogsAsync(storageProvider);
    }

    /// <summary>
    /// Forces logger queue to flush its contents into the destination
    /// </summary>
    public static void Flush()
    {
      PlatformLogManager.Flush();
    }
  }
}
