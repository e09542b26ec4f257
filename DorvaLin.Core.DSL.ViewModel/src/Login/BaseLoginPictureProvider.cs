/*
 * Supplies the login screen's hero and logo images and keeps a local cache of them in step with
 * the server's customization definition. DownloadNewLoginImagesAsync compares the image hashes the
 * server lists with the file names already stored in two subfolders of the custom login folder. It
 * downloads missing images, saving each under its hash as the file name, and deletes files whose
 * hash the server no longer lists. GetHeroAsync and GetLogoAsync read only from those folders and
 * fall back to bundled product resources when nothing is cached. GetHeroAsync also records
 * HasHeroImage and HeroStretchMode, which callers read after it completes.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Logging;
using VelreRa.Storage;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.InApp.Customization;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Storage.LocalFileStorage;
using LorleRix.Backend.Interface;
using LorleRix.Backend.Interface.Http.Exception;

namespace DorvaLin.Core.DSL.ViewModel.Login
{
    public abstract class BaseLoginPictureProvider : ILoginPictureProvider
    {
        private static readonly ILogger Logger = LogManager.Get<BaseLoginPictureProvider>();

        private readonly IDefinitionRepository _inAppDefinitionRepository;
        private readonly IStorageItemRepository _storageItemRepository;
        private readonly IBackend _backend;

        public const string HERO_IMAGES_FOLDER_NAME = "heroImages";
        public const string LOGO_IMAGE_FOLDER_NAME = "logoImage";

        /// <summary>
        /// Subclasses supply the bundled hero resource here; returning null means there is no
        /// built-in hero, so GetHeroAsync returns null whenever the hero folder is empty.
        /// </summary>
        protected abstract string DefaultHeroResourceName { get; }

        private string DefaultLogoResourceName { get; } = "login_product_text_logo";

        private ICrossPlatformFolder HeroImagesFolder
        {
            get { return GetImageFolder(HERO_IMAGES_FOLDER_NAME); }
        }

        private ICrossPlatformFolder LogoFolder
        {
            get { return GetImageFolder(LOGO_IMAGE_FOLDER_NAME); }
        }

        /// <summary>
        /// Set only by GetHeroAsync: Fill for a downloaded hero, None for the bundled resource, and
        /// left unchanged when there is no hero at all.
        /// </summary>
        public HeroStretchMode HeroStretchMode { get; private set; }

        /// <summary>
        /// Reflects the outcome of the most recent GetHeroAsync call, and stays false until that
        /// method has run.
        /// </summary>
        public bool HasHeroImage { get; private set; }

        protected BaseLoginPictureProvider(
            IDefinitionRepository inAppDefinitionRepository,
            IStorageItemRepository storageItemRepository,
            IBackend backend)
        {
            _inAppDefinitionRepository = inAppDefinitionRepository;
            _storageItemRepository = storageItemRepository;
            _backend = backend;
        }

        public async Task<ICrossImage> GetHeroAsync()
        {
            // A cached, downloaded hero takes precedence over the bundled default.
            var heroFromCompanyFolder = await GetAHeroImageFile();
            var defaultHeroAssetUrl = DefaultHeroResourceName != null
                ? "ProductSpecific/" + DefaultHeroResourceName
                : null;

            // Only a null DefaultHeroResourceName leaves defaultHeroAssetUrl null, because the
            // added prefix makes any other value non-blank.
            if (heroFromCompanyFolder == null
                && string.IsNullOrWhiteSpace(defaultHeroAssetUrl))
            {
                HasHeroImage = false;
                return null;
            }

            HasHeroImage = true;

            if (heroFromCompanyFolder == null)
            {
                HeroStretchMode = HeroStretchMode.None;
                return CrossImage.FromResource(defaultHeroAssetUrl);
            }

            HeroStretchMode = HeroStretchMode.Fill;
            return CrossImage.FromFile(heroFromCompanyFolder);
        }

        public async Task<ICrossImage> GetLogoAsync()
        {
            var logoFile = await GetLogoImageFile();
            var defaultLogoAssetUrl = DefaultLogoResourceName != null
                ? "ProductSpecific/" + DefaultLogoResourceName
                : null;

            if (logoFile == null
                && string.IsNullOrWhiteSpace(defaultLogoAssetUrl))
            {
                return null;
            }

            if (logoFile == null)
            {
                return CrossImage.FromResource(defaultLogoAssetUrl);
            }

            // The default asset is passed along with the downloaded logo file, as its fallback.
            return new CrossImageBuilder().AddImageFile(logoFile).AddImageResource(defaultLogoAssetUrl).Build();
        }

        /// <summary>
        /// Picks one cached hero at random, so repeated calls can show different downloaded images;
        /// returns null when the folder is empty.
        /// </summary>
        private async Task<ICrossPlatformFile> GetAHeroImageFile()
        {
            var items =
                await GetSavedImagesFromFolder(HeroImagesFolder);
            if (!items.Any())
            {
                return null;
            }

            var fileName = SelectRandomHero(items);
            return HeroImagesFolder.GetFile(fileName);
        }

        /// <summary>
        /// Draws an index in [0, Count) and returns the element at that position in enumeration
        /// order; for three names, Next(0, 3) yields 0, 1 or 2. An empty set would make ElementAt
        /// throw, which GetAHeroImageFile avoids by checking Any first.
        /// </summary>
        public string SelectRandomHero(HashSet<string> heroNames)
        {
            var randomNumber = new System.Random();
            var result = randomNumber.Next(0, heroNames.Count);

            return heroNames.ElementAt(result); 
        }

        /// <summary>
        /// One logo file is expected; if several exist, the name the set enumerates first is used.
        /// </summary>
        private async Task<ICrossPlatformFile> GetLogoImageFile()
        {
            var logoName =
                await GetSavedImagesFromFolder(LogoFolder);
            
            if (!logoName.Any())
            {
                return null;
            }

            var fileName = logoName.FirstOrDefault();
            return LogoFolder.GetFile(fileName);
        }

        /// <summary>
        /// Because downloads are saved under their hash, the names collected here are the hashes of
        /// the cached images.
        /// </summary>
        private static async Task<HashSet<string>> GetSavedImagesFromFolder(ICrossPlatformFolder folder)
        {
            var fileNames = new HashSet<string>();
            foreach (ICrossPlatformFile image in await folder.GetFilesAsync())
            {
                fileNames.Add(image.Name);
            }
            return fileNames;
        }

        /// <summary>
        /// Resolved afresh on every access to HeroImagesFolder or LogoFolder; both folders are
        /// subfolders of CustomLoginFolder.
        /// </summary>
        private ICrossPlatformFolder GetImageFolder(string folderName)
        {
            return _storageItemRepository.CustomLoginFolder.GetSubFolder(folderName);
        }

        private async Task SaveLoginImageToDevice(ICrossPlatformFolder folder, string fileName, Stream stream)
        {
            await folder.GetFile(fileName).WriteStreamAsync(stream);
        }

        public async Task DownloadNewLoginImagesAsync()
        {
            // Both listings are taken before any task starts, so every download and delete works
            // from the same snapshot of the folders.
            var savedHeroes = await GetSavedImagesFromFolder(HeroImagesFolder);
            var savedLogo = await GetSavedImagesFromFolder(LogoFolder);
            var heroImageList = _inAppDefinitionRepository.Customization?.HeroImages;
            var logoInfo = _inAppDefinitionRepository.Customization?.Logo;
            // Downloads and deletions for the heroes and the logo run concurrently, and the method
            // completes once all of them have finished.
            var downloadAndDeleteImages = new List<Task>();

            if (heroImageList != null)
            {
                downloadAndDeleteImages.Add(DownloadNewHeroes(heroImageList, savedHeroes));
            }

            if (logoInfo != null)
            {
                downloadAndDeleteImages.Add(DownloadNewLogo(logoInfo, savedLogo));
            }

            // Deletion runs even without server data. With a null hero list, newImageHashes is
            // empty and every saved hero is removed, and a null logoInfo makes the saved logo be
            // deleted, so missing customization clears the cache.
            downloadAndDeleteImages.Add(DeleteNotNeededHeroImagesFromFolder(savedHeroes, heroImageList));
            downloadAndDeleteImages.Add(DeleteNotNeededLogoImagesFromFolder(savedLogo.FirstOrDefault(), logoInfo));

            await Task.WhenAll(downloadAndDeleteImages);
        }

        private async Task DeleteNotNeededLogoImagesFromFolder(string savedLogo,
            LoginCustomImageInfo serverLoginLogoInfo)
        {
            // Nothing is done when no logo is cached or when the cached file name equals the
            // server hash, meaning the current logo is already present.
            if (savedLogo == null || savedLogo.Equals(serverLoginLogoInfo?.Hash))
            {
                return;
            }

            await LogoFolder.GetFile(savedLogo).DeleteAsync();
        }

        private async Task DeleteNotNeededHeroImagesFromFolder(HashSet<string> savedHeroHashes, IReadOnlyCollection<LoginCustomImageInfo> serverHeroInfo)
        {
            // A hero survives only if its file name appears among the server hashes. For example,
            // saved {h1, h2} against server [h2, h3] deletes h1, while DownloadNewHeroes fetches
            // h3.
            var newImageHashes = serverHeroInfo != null ? serverHeroInfo.Select(x => x.Hash).ToList() : new List<string>();
            foreach (var hero in savedHeroHashes)
            {
                if (!newImageHashes.Contains(hero))
                {
                    await HeroImagesFolder.GetFile(hero).DeleteAsync();
                }
            }
        }

        private async Task DownloadNewHeroes(IEnumerable<LoginCustomImageInfo> servernHeroImagesInfo,
            HashSet<string> savedHeroes)
        {
            var imageTasks = new List<Task>();
            foreach (var loginHeroImageInfo in servernHeroImagesInfo)
            {
                if (savedHeroes.Contains(loginHeroImageInfo.Hash))
                {
                    // Image with the hash already exists
                    continue;
                }

                imageTasks.Add(DownloadImage(loginHeroImageInfo, HeroImagesFolder));
            }
            await Task.WhenAll(imageTasks);
        }

        private async Task DownloadNewLogo(LoginCustomImageInfo serverLogoInfo, HashSet<string> savedLogo)
        {
            if (savedLogo.Contains(serverLogoInfo.Hash))
            {
                return;
            }

            await DownloadImage(serverLogoInfo, LogoFolder);
        }

        /// <summary>
        /// Fetches the image by its server file name but stores it under its hash, which is the
        /// value later comparisons use. Returns false when the server reports the image missing
        /// (logged at Info level) or on any other BackendException; other exceptions propagate to
        /// the caller and so to Task.WhenAll.
        /// </summary>
        private async Task<bool> DownloadImage(
            LoginCustomImageInfo customImageInfo, ICrossPlatformFolder destinationFolder)
        {
            try
            {
                Stream imageStream = await _backend.GetLoginImage(customImageInfo.FileName);
                await SaveLoginImageToDevice(destinationFolder, customImageInfo.Hash, imageStream);
                return true;
            }
            catch (NotFoundException)
            {
                var message = "The image with the name '" + customImageInfo.FileName +
                              "' does not exist on the server.";

                Logger.Info(message);
            }
            catch (BackendException)
            {
            }

            return false;
        }
    }
}
