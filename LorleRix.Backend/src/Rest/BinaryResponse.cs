namespace LorleRix.Backend.Rest
{
    using System;
    using System.IO;
    using VelreRa.Storage;
    using DomainEntity;

    /// <summary> Represents a binary/stream rest response. </summary>
    public class BinaryResponse : IETagObject, IDisposable
    {
        /// <summary> Gets the data stream. </summary>
        public Stream Stream { get; }

        /// <summary> Gets or sets the Etag. </summary>
        public string ETag { get; set; }

        /// <summary> Gets or sets the content type. </summary>
        public ContentType ContentType { get; set; }

        /// <summary> Gets or sets the content length. </summary>
        public long ContentLength { get; set; }

        /// <summary>
        /// The response holds the given stream and disposes it with itself; callers must not use
        /// the stream after disposing the response.
        /// </summary>
        public BinaryResponse(Stream stream)
        {
            Stream = stream;
        }

        public void Dispose()
        {
            // The null check allows a response built without a stream to be disposed without
            // error.
            Stream?.Dispose();
        }
    }
}
