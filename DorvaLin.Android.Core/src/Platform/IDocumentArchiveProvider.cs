/*
 * Supplies an Authority, builds an Android Uri and guesses a MIME type for an ICrossPlatformFile.
 */
using Android.Net;
using VelreRa.Storage;

namespace DorvaLin.Android.Core.Platform
{
	public interface IDocumentArchiveProvider
    {
        string Authority { get; }
	    
        Uri CreateUri(ICrossPlatformFile file);

        string GuessMimeType(ICrossPlatformFile file);
    }
}
