/*
 * Serializes a JSON token up front into an in-memory UTF-8 stream without a byte-order mark. It
 * hands that stream to the stream-based content, which owns it and disposes it.
 */
using System.IO;
using System.Text;
using VelreRa.Storage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
 
namespace DorvaLin.Core.Framework.Common.Web.Hosting.Response.Content
{
	public class JsonWebResponseContent : StreamWebResponseContent
	{
		private static readonly Encoding Encoding = new UTF8Encoding(false);
 
		private static Stream SerializeToStream(JToken jToken)
		{
			var stream = new MemoryStream();
 
			// leaveOpen is true, so disposing the writers does not close the memory stream being
			// returned.
			using(var streamWriter = new StreamWriter(stream, Encoding, 1024, true))
			using (var jsonWriter = new JsonTextWriter(streamWriter))
			{
				var serializer = new JsonSerializer();
				serializer.Serialize(jsonWriter, jToken);
				jsonWriter.Flush();
			}
 
			// The stream is rewound so the response reads the JSON from its first byte.
			stream.Seek(0, SeekOrigin.Begin);
			return stream;
		}
 
		public JsonWebResponseContent(JToken jToken, System.TimeSpan? cacheDuration=null)
			: base(SerializeToStream(jToken), 
				new ContentType("application/json",  "UTF-8"), false, cacheDuration)
		{
		}
	}
}
