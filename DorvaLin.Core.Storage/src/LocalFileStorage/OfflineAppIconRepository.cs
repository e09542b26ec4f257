/*
 * Keeps offline app icons as PNG files in one subfolder of the offline files folder. The
 * constructor resolves that folder once, and both icon lookup and clearing use it.
 */
using System.Threading.Tasks;
using VelreRa.Storage;

namespace DorvaLin.Core.Storage.LocalFileStorage
{
    public class OfflineAppIconRepository : IOfflineAppIconRepository
    {
        private const string APP_ICON_FOLDER = "AppIons";

        private readonly ICrossPlatformFolder _appIconFolder;

        public OfflineAppIconRepository(IStorageItemRepository storageItemRepository)
        {
            _appIconFolder = storageItemRepository.OfflineFilesFolder.GetSubFolder(APP_ICON_FOLDER);
        }

        public ICrossPlatformFile GetOfflineIcon(string appId, int width, int height)
        {
            // There is one file per app and size: appId "abc" at width 48 and height 48 gives
            // "abc_48x48.png".
            string offlineIconName = $"{appId}_{width}x{height}.png";
            return _appIconFolder.GetFile(offlineIconName);
        }

        public async Task RemoveAllOfflineFilesAsync()
        {
            await _appIconFolder.DeleteContentsAsync();
        }
    }
}
