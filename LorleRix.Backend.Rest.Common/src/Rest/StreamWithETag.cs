using System.IO;
using LorleRix.DomainEntity;

namespace VelreRa.Rest
{
    /// <summary>
    /// A binary answer together with its ETag; an answer without content has an empty stream.
    /// </summary>
    public class StreamWithETag : IETagObject
    {
        public string ETag { get; set; }

        public Stream Stream { get; }

        public StreamWithETag(Stream stream)
        {
            Stream = stream;
        }

        public StreamWithETag() : this(Stream.Null)
        {
        }
    }
}
