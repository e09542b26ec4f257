/*
 * Wraps a platform file as an image source whose Valid flag starts null (unchecked), or false for
 * a null file. GetFileAsync rechecks existence on every call, so a file that later disappears
 * flips Valid to false, after which calls return null without touching the file.
 */
#region Using Directives

using System.Threading.Tasks;
using VelreRa.Storage;

#endregion
namespace DorvaLin.Core.Framework.Common.Imaging.Source
{
    internal class CrossImageFileSource : ICrossImageFileSource
    {
        private readonly ICrossPlatformFile _file;

        public bool? Valid { get; private set; }

        public CrossImageFileSource(ICrossPlatformFile file)
        {
            _file = file;

            if (file == null)
            {
                Valid = false;
            }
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
                // The source has not been validated yet - validate it now
                if (!await _file.ExistsAsync())
                {
                    Valid = false;
                    return null;
                }

                // When validateOnSuccess is false, a passing check leaves Valid unchanged; the
                // public overload always passes true.
                if (validateOnSuccess)
                {
                    Valid = true;
                }

                return _file;
            }
            // Something happened while validating or fetching the file
            catch
            {
                // Any exception counts as a missing file, and since Valid is never reset, the
                // source stays invalid.
                Valid = false;
                return null;
            }
        }
    }
}
