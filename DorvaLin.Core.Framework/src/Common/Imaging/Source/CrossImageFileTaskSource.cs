#region Using Directives

using System;
using System.Threading.Tasks;
using VelreRa.Storage;
using VelreRa.Util;

#endregion


namespace DorvaLin.Core.Framework.Common.Imaging.Source
{
    internal class CrossImageFileTaskSource : ICrossImageFileSource
    {
        /// <summary>
        /// Holds the deferred lookup until its first use; a null fileTask leaves this null and
        /// Valid false.
        /// </summary>
        private AsyncLazy<ICrossPlatformFile> _fileLazy;
        private ICrossPlatformFile _file;


        public bool? Valid { get; private set; }

        public CrossImageFileTaskSource(Func<Task<ICrossPlatformFile>> fileTask)
        {
            if (fileTask == null)
            {
                Valid = false;
                return;
            }

            _fileLazy = new AsyncLazy<ICrossPlatformFile>(fileTask);
        }

        public async Task<ICrossPlatformFile> GetFileAsync()
        {
            return await GetFileAsync(validateOnSuccess: true);
        }

        private async Task<ICrossPlatformFile> GetFileAsync(bool validateOnSuccess)
        {
            // If we have an invalid source, return immediately
            if (Valid == false)
            {
                return null;
            }

            try
            {
                // If the file has not been loaded yet - fetch it
                if (_file == null && _fileLazy != null)
                {
                    // The lookup runs once; the lazy is dropped afterwards so the resolved file is
                    // reused on later calls.
                    _file = await _fileLazy.Value;
                    _fileLazy = null;
                }

                // Test if our file is null, was deleted, or something has happened
                // while fetching/verifying it
                if (_file == null)
                {
                    Valid = false;
                    return null;
                }

                // The source has not been validated yet - validate it now
                if (!await _file.ExistsAsync())
                {
                    Valid = false;
                    return null;
                }

                if (validateOnSuccess)
                {
                    Valid = true;
                }

                return _file;
            }
            // Something happened while validating or fetching the file
            catch 
            {
                Valid = false;
                return null;
            }
        }
    }
}
