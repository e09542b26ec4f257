using System.Threading.Tasks;

namespace DorvaLin.Core.Storage.LocalFileStorage
{
    public interface ILocalFileStorageMaintainer
    {
        /// <summary>
        /// Performs maintaining tasks for local file storage directories that reside in a global context,
        /// that is, caches that are not user for a certain user account, such as shortcut icons.
        /// </summary>
        /// <remarks>Should only be called once per process.</remarks>
        Task MaintainGlobalAsync();

        /// <summary>
        /// Performs maintaining tasks for local file storage directories that reside in a session that
        /// corresponds to a user account, such as downloaded documents.
        /// </summary>
        /// <remarks>Should only be called once per process.</remarks>
        Task MaintainSessionAsync();
    }
}
