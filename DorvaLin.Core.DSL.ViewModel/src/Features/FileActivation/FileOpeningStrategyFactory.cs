/*
 * Chooses the strategy that handles a file, based on its extension and the opening intent. A type
 * cache scans this assembly for FileOpeningStrategyFor attributes and maps each extension to the
 * class that carries the attribute. Upload intents and empty extensions get the default strategy.
 * Other extensions get their registered type, or fall back to the default strategy.
 */
using System;
using System.Reflection;
using VelreRa.Storage;
using DorvaLin.Core.Base;
using DorvaLin.Core.Framework.Common.Pluggable.Caching;

namespace DorvaLin.Core.DSL.ViewModel.Features.FileActivation
{
    /// <summary>
    /// FileOpeningStrategyFactory.
    /// </summary>
    public class FileOpeningStrategyFactory : IFileOpeningStrategyFactory
    {
        /// <summary>
        /// Keyed by the attribute's Key, which is the extension string given to
        /// FileOpeningStrategyFor.
        /// </summary>
        internal TypeCache<string, FileOpeningStrategyFor> StrategyTypeCache;

        public FileOpeningStrategyFactory()
        {
            StrategyTypeCache = new TypeCache<string, FileOpeningStrategyFor>(GetType().GetTypeInfo().Assembly);
        }

        /// <summary>
        /// Creates the file opening strategy.
        /// </summary>
        /// <param name="fileExtension">File extension.</param>
        /// <returns>IFileOpeningStrategy.</returns>
        public IFileOpeningStrategy CreateFileOpeningStrategy(string fileExtension, FileOpeningIntent intent)
        {
            // For upload intents the extension is ignored: for example, ".pdf" with
            // UploadIntoContext gives the default strategy with ConsiderContext true, and with
            // Upload it gives ConsiderContext false.
            if (string.IsNullOrEmpty(fileExtension) ||
                intent == FileOpeningIntent.Upload ||
                intent == FileOpeningIntent.UploadIntoContext)
            {
                var defaultStrategy = IOC.Construct<DefaultFileOpeningStrategy>();
                defaultStrategy.ConsiderContext = intent == FileOpeningIntent.UploadIntoContext;
                return defaultStrategy;
            }

            var strategyType = StrategyTypeCache.GetType(fileExtension);
            // An unregistered extension falls back to the default strategy and leaves
            // ConsiderContext false.
            return strategyType == null ? IOC.Construct<DefaultFileOpeningStrategy>() : IOC.Construct<IFileOpeningStrategy>(strategyType);
        }

        public bool HasHandlerForFileType(string extension)
        {
            // Only registered extensions count, so an extension served only by the default
            // fallback reports false.
            return StrategyTypeCache.ContainsCachedEntry(extension);
        }
    }

    /// <summary>
    /// FileOpeningStrategyFor.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class FileOpeningStrategyFor : TypeCacheAttribute
    {
        public string FileExtension { get; set; }

        public override object Key => FileExtension;

        public FileOpeningStrategyFor(string fileExtension)
        {
            FileExtension = fileExtension;
        }
    }
}
