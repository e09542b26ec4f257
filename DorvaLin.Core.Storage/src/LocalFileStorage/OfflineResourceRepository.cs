/*
 * Builds the on-disk paths of cached icons under OfflineFiles/Resources, with separate folders for
 * app icons and object type icons. It can also empty the whole Resources folder. The getters only
 * compose names and return files that may not exist yet.
 */
using System.Threading.Tasks;
using VelreRa.Storage;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.LocalFileStorage
{
    public class OfflineResourceRepository : IOfflineResourceRepository
    {
        private readonly IStorageItemRepository _storageItemRepository;
        private const string RESOURCES_FOLDER_NAME = "Resources";
        private const string APP_ICONS_FOLDER_NAME = "AppIcons";
        private const string OBJECT_TYPE_ICONS_FOLDER_NAME = "ObjectTypeIcons";

        private ICrossPlatformFolder ResourcesFolder
        {
            get { return _storageItemRepository.OfflineFilesFolder.GetSubFolder(RESOURCES_FOLDER_NAME); }
        }

        public OfflineResourceRepository(IStorageItemRepository storageItemRepository)
        {
            _storageItemRepository = storageItemRepository;
        }

        public ICrossPlatformFile GetAppIcon(string appId, int width, int height)
        {
            return ResourcesFolder.GetSubFolder(APP_ICONS_FOLDER_NAME).GetFile($"{appId}_{width}x{height}.png");
        }

        /// <summary>
        /// Joins icon type, object type and an optional subtype with underscores, then appends the
        /// size. For example, type A, object X, no subtype and 32 by 32 give "A_X_32x32.png";
        /// adding subtype S gives "A_X_S_32x32.png".
        /// </summary>
        public ICrossPlatformFile GetObjectTypeIcon(ObjectTypeIconType iconType, ObjectTypeName objectTypeName, string subType, int width, int height)
        {
            string fileName = $"{iconType}_{objectTypeName}";
            if (!string.IsNullOrEmpty(subType))
            {
                fileName = $"{fileName}_{subType}";
            }
            return ResourcesFolder.GetSubFolder(OBJECT_TYPE_ICONS_FOLDER_NAME).GetFile($"{fileName}_{width}x{height}.png");
        }

        public async Task RemoveAllOfflineFilesAsync()
        {
            await ResourcesFolder.DeleteContentsAsync();
        }
    }
}
