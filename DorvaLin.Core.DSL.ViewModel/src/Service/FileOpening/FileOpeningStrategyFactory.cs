/*
 * Maps a file extension to a strategy type registered with the FileOpeningStrategyFor attribute in
 * this assembly, and builds it through the IOC container. It falls back to
 * DefaultFileOpeningStrategy when the extension is empty, has no registered type, or the intent is
 * to add an attachment.
 */
using System.Reflection;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Setting.Value;
using DorvaLin.Core.Framework.Common.Pluggable.Caching;

namespace DorvaLin.Core.DSL.ViewModel.Service.FileOpening
{
    public class FileOpeningStrategyFactory : IFileOpeningStrategyFactory
    {
        internal TypeCache<string, FileOpeningStrategyFor> StrategyTypeCache;
        public FileOpeningStrategyFactory()
        {
            // Only the assembly that holds this factory is scanned for attributed types.
            StrategyTypeCache = new TypeCache<string, FileOpeningStrategyFor>(GetType().GetTypeInfo().Assembly);
        }

        public IFileOpeningStrategy CreateFileOpeningStrategy(string fileExtension, FileOpeningParameters.OpeningIntent intent)
        {
            if (string.IsNullOrEmpty(fileExtension))
            {
                return IOC.Construct<DefaultFileOpeningStrategy>();
            }
            
            var type = StrategyTypeCache.GetType(fileExtension);

            if (type == null)
            {
                return IOC.Construct<DefaultFileOpeningStrategy>();
            }
            // Attachments always use the default strategy, even when a specific type is registered
            // for the extension.
            if (intent == FileOpeningParameters.OpeningIntent.AddAttachment)
            {
                return IOC.Construct<DefaultFileOpeningStrategy>();
            }
            return IOC.Construct<IFileOpeningStrategy>(type);
        }

        public bool HasHandlerForFileType(string extension)
        {
            // Checks the cache only, so it returns false for extensions that would still be opened
            // with the default strategy.
            return StrategyTypeCache.ContainsCachedEntry(extension);
        }
    }
}
