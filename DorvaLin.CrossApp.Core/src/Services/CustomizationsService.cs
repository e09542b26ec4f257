/*
 * Keeps a cached logo file in step with the logo that the definition repository describes for the
 * current session, and exposes an image built from that file plus a bundled resource.
 * ApplySessionCustomizationsAsync finds the session copy of the logo, reusing it by hash or
 * downloading it through the backend. It then copies that copy into the global cache file, or
 * deletes the global file when no custom logo is defined. Each real change raises LogoChanged.
 * ResetCustomizationsAsync deletes the global file, and both public methods log failures instead
 * of throwing.
 */
using System;
using System.IO;
using System.Threading.Tasks;

using VelreRa.Extensions;
using VelreRa.Logging;
using VelreRa.Storage;

using DorvaLin.CrossApp.Core.Session.Storage;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.InApp.Customization;
using DorvaLin.Core.Framework.Common.Imaging;
using LorleRix.Backend;

namespace DorvaLin.CrossApp.Core.Services
{
    internal class CustomizationsService : ICustomizationsService
    {
        private static readonly string AppLogoResource = "ProductSpecific/login_product_text_logo";

        private static readonly ILogger Logger = LogManager.Get<CustomizationsService>();

        private const string CUSTOMIZATIONS_FOLDER = "Customizations";

        private const string LOGO_FOLDER = "Logo";
        private const string LOGO_FILE = "logo";

        private readonly IStorageProvider _storageProvider;
        private readonly IDefinitionRepository _definitionRepository;
        private readonly IBackend _backend;

        /// <summary>
        /// The global file location is resolved once, on first use by Logo or either public method,
        /// and then shared by all of them.
        /// </summary>
        private readonly Lazy<ICrossPlatformFile> _globalLogoFileLazy;

        public ICrossImage Logo
        {
            get
            {
                // A new image is built on every read, with the cached file added ahead of the
                // bundled resource.
                return new CrossImageBuilder()
                    .AddImageFile(_globalLogoFileLazy.Value)
                    .AddImageResource(AppLogoResource)
                    .Build();
            }
        }

        public event EventHandler LogoChanged;

        public CustomizationsService(IStorageProvider storageProvider, IDefinitionRepository definitionRepository, IBackend backend)
        {
            _storageProvider = storageProvider;
            _definitionRepository = definitionRepository;
            _backend = backend;

            _globalLogoFileLazy = new Lazy<ICrossPlatformFile>(GetGlobalLogoFile);
        }

        public async Task ApplySessionCustomizationsAsync(ISessionStorage sessionStorage)
        {
            try
            {
                var customLogoFile = await GetCustomLogoFileAsync(sessionStorage);
                var globalLogoFile = _globalLogoFileLazy.Value;

                if (customLogoFile == null)
                {
                    // The event fires only when a file was actually deleted, so calling this
                    // repeatedly without a custom logo notifies listeners once.
                    if (await globalLogoFile.ExistsAsync())
                    {
                        await globalLogoFile.DeleteAsync();
                        LogoChanged?.Invoke(this, EventArgs.Empty);
                    }
                    return;
                }

                // Only byte sizes are compared: a new 2048-byte logo replacing an old 2048-byte
                // one is not copied.
                if (!await globalLogoFile.ExistsAsync() ||
                    await customLogoFile.GetSizeAsync() != await globalLogoFile.GetSizeAsync())
                {
                    await customLogoFile.CopyToAsync(globalLogoFile);
                    LogoChanged?.Invoke(this, EventArgs.Empty);
                }

            }
            catch (Exception ex)
            {
                Logger.Error("Failed applying session customizations.", ex);
            }
        }

        private async Task<ICrossPlatformFile> GetCustomLogoFileAsync(ISessionStorage sessionStorage)
        {
            var logoFolder = sessionStorage.DataFolder.GetSubFolder(CUSTOMIZATIONS_FOLDER, LOGO_FOLDER);
            LoginCustomImageInfo logo = _definitionRepository.Customization?.Logo;
            // Both a hash and a file name are required; if either is missing, the session logo
            // folder is emptied and null tells the caller to drop the global copy.
            if (string.IsNullOrEmpty(logo?.Hash) || string.IsNullOrEmpty(logo?.FileName))
            {
                await logoFolder.DeleteContentsAsync();
                return null;
            }

            // The file is named by the hash, so an unchanged hash reuses the stored file without
            // contacting the backend, and a new hash forces a download.
            var logoFile = logoFolder.GetFile(logo.Hash);
            if (await logoFile.ExistsAsync())
            {
                return logoFile;
            }

            Stream logoStream = await _backend.GetLoginImage(logo.FileName);
            try
            {
                // The folder is emptied first so only the file for the current hash remains.
                await logoFolder.DeleteContentsAsync();
                await logoFile.WriteStreamAsync(logoStream);
            }
            finally
            {
                // The stream is disposed even when writing fails, and the null check covers a null
                // result from the backend.
                logoStream?.Dispose();
            }

            return logoFile;
        }

        private ICrossPlatformFile GetGlobalLogoFile()
        {
            // The global copy sits under the storage provider's cache folder with a fixed file
            // name, independent of any session.
            return _storageProvider.CacheFolder.GetSubFolder(CUSTOMIZATIONS_FOLDER).GetSubFolder(LOGO_FOLDER).GetFile(LOGO_FILE);
        }

        public async Task ResetCustomizationsAsync()
        {
            try
            {
                var globalLogoFile = _globalLogoFileLazy.Value;

                if (await globalLogoFile.ExistsAsync())
                {
                    await globalLogoFile.DeleteAsync();
                    LogoChanged?.Invoke(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Failed resetting customizations.", ex);
            }
        }
    }
}
