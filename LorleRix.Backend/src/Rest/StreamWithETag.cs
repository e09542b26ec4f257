/*
 * Pairs a stream with an ETag; the parameterless constructor uses Stream.Null, an empty stream,
 * instead of null.
 */
using System.IO;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest
{
	public class StreamWithETag : IETagObject
	{
		public string ETag { get; set; }

		public StreamWithETag(Stream stream)
		{
			Stream = stream;
		}

		public StreamWithETag() : this(Stream.Null) { }

		public Stream Stream { get; private set; }
	}
}
