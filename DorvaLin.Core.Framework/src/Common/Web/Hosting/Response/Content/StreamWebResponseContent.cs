/*
 * Turns any stream into response content. WriteAsync hands the stream to the response. Dispose
 * closes the stream unless keepOpen was requested, then drops the reference so later writes do
 * nothing.
 */
using System.IO;
using System.Threading.Tasks;
using VelreRa.Storage;
 
namespace DorvaLin.Core.Framework.Common.Web.Hosting.Response.Content
{
	public class StreamWebResponseContent : IWebResponseContent
	{
		private readonly bool _keepOpen;
		private Stream _stream;
 
		public ContentType ContentType
		{
			get;
		}
 
		public long? Length
		{
			get
			{
				try
				{
					// A null stream reports 0, while a stream whose Length throws, such as a
					// non-seekable one, reports null for unknown.
					return _stream?.Length??0;
				}
				catch
				{
					return null;
				}
			}
		}
 
		public System.TimeSpan? CacheDuration { get; }

		public StreamWebResponseContent(Stream stream, ContentType contentType, bool keepOpen=false, 
			System.TimeSpan? cacheDuration=null)
		{
			_stream = stream;
			ContentType = contentType;
			_keepOpen = keepOpen;
			CacheDuration = cacheDuration;
		}
 
		public async Task WriteAsync(IWebResponseStream responseStream)
		{
			if (_stream != null)
				await responseStream.WriteAsync(_stream);
		}
 
		public void Dispose()
		{
			if (!_keepOpen)
				_stream?.Dispose();
 
			_stream = null;
		}
	}
}
