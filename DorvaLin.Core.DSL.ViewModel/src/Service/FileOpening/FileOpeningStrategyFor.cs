/*
 * Marks a class as the opening strategy for an extension. AllowMultiple lets one class register
 * several extensions, and the extension string is the key for the type cache.
 */
using System;
using DorvaLin.Core.Framework.Common.Pluggable.Caching;

namespace DorvaLin.Core.DSL.ViewModel.Service.FileOpening
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class FileOpeningStrategyFor : TypeCacheAttribute
    {
        public FileOpeningStrategyFor(string fileExtension)
        {
            FileExtension = fileExtension;
        }

        public string FileExtension { get; set; }

        public override object Key => FileExtension;
    }
}
