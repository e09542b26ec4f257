using VelreRa.Storage;

namespace LorleRix.DomainEntity
{
    /// <summary>
    /// A file together with the ETag of the server version it was based on.
    /// </summary>
    public class FileWithETag
    {
        public ICrossPlatformFile File { get; }

        public string ETag { get; set; }

        public FileWithETag(ICrossPlatformFile file)
        {
            File = file;
        }
    }
}
