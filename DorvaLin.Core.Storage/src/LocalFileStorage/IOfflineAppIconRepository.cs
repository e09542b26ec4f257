/*
 * Returns a cross-platform file for an app's offline icon at a given width and height, and
 * asynchronously removes all offline files.
 */
using System.Threading.Tasks;
using VelreRa.Storage;

namespace DorvaLin.Core.Storage.LocalFileStorage
{
	public interface IOfflineAppIconRepository
	{
		ICrossPlatformFile GetOfflineIcon(string appId, int width, int height);
		Task RemoveAllOfflineFilesAsync();
	}
}
