/*
 * Fetches app and object type icons from the backend at a fixed size of 64 and copies each stream
 * into a byte array. Both methods follow the same steps: request the icon, copy its stream into
 * memory and dispose both streams. A cancelled task or a BackendException is logged as a warning
 * and yields null; any other exception propagates to the caller.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Logging;
using JetBrains.Annotations;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.Backend;
using LorleRix.DomainEntity.Crafty.Icons;

namespace DorvaLin.Core.Watch.Data
{
    public class WatchImageLoader : IWatchImageLoader
    {
        /// <summary>
        /// The size requested for both app icons and object type icons.
        /// </summary>
        private const int ICON_SIZE = 64;
        private static readonly ILogger Logger = LogManager.Get<WatchImageLoader>();

        private readonly IBackend _backend;

        public WatchImageLoader(IBackend backend)
        {
            _backend = backend;
        }

        public async Task<byte[]> LoadAppIconAsync(string appId, CancellationToken? cancellationToken = null)
        {
            try
            {
                // The using blocks dispose both the backend stream and the memory buffer once the
                // bytes are copied or an error occurs.
                using (Stream iconStream = (await _backend.GetCraftyIcon(CraftyIconReference.App(appId, ICON_SIZE), null, cancellationToken)).Stream)
                using (MemoryStream ms = new MemoryStream())
                {
                    await iconStream.CopyToAsync(ms);
                    return ms.ToArray();
                }
            }
            catch (Exception ex) when (ex is TaskCanceledException || ex is BackendException)
            {
                Logger.Warn($"Failed to load app icon for {appId}", ex);
            }

            // Null tells the caller the icon could not be loaded.
            return null;
        }

        public async Task<byte[]> LoadObjectTypeIconAsync([NotNull] ObjectType objectType, CancellationToken? cancellationToken = null)
        {
            try
            {
                using (Stream iconStream = (await _backend.GetCraftyIcon(CraftyIconReference.DataObject(objectType.Name, ICON_SIZE), null, cancellationToken)).Stream)
                using (MemoryStream ms = new MemoryStream())
                {
                    await iconStream.CopyToAsync(ms);
                    return ms.ToArray();
                }
            }
            catch (Exception ex) when (ex is TaskCanceledException || ex is BackendException)
            {
                // The object type is logged via its own string form.
                Logger.Warn($"Failed to load icon for {objectType}", ex);
            }

            return null;
        }
    }
}
