/*
 * Writes a MultipartRequestMessage into a target stream as a multipart/mixed MIME body, using
 * MimeKit. Each part's file is opened as a stream and wrapped in a MimePart that carries a
 * form-data Content-Disposition. All of the opened streams stay open until the whole message has
 * been written. They are disposed in the finally block, even when writing fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using MimeKit;

namespace LorleRix.Backend.Http
{
  public static class MultipartRequestMessageConverter
  {
    public static async Task WriteToStreamAsync(MultipartRequestMessage multipartRequestMessage, Stream targetStream)
    {
      var multipartContent = new Multipart("mixed");
      multipartContent.Boundary = multipartRequestMessage.BoundaryName;

      // A null Parts array is treated as having no parts.
      var multipartRequestParts = multipartRequestMessage?.Parts ?? new MultipartRequestPart[0];
      var streams = new List<Stream>();

      try
      {
        foreach (var requestPart in multipartRequestParts)
        {
          var stream = await requestPart.File.ReadStreamAsync();
          streams.Add(stream);
          
          var streamContent = new MimePart(requestPart.MediaType, requestPart.SubMediaType)
          {
            Content = new MimeContent(stream, ContentEncoding.Default),
            ContentTransferEncoding = ContentEncoding.Default,
            FileName = requestPart.File.Name
          };
          // Backslashes and quotes in the file name are escaped so the name stays inside its
          // quoted string; e.g. a"b.txt becomes a\"b.txt.
          streamContent.ContentDisposition = ContentDisposition.Parse("form-data; name=\"" + requestPart.Name + "\"; filename=\"" + requestPart.File.Name.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"");
          
          multipartContent.Add(streamContent);
        }

        var options = FormatOptions.Default.Clone();
        // The DOS newline format makes every written line end in CRLF.
        options.NewLineFormat = NewLineFormat.Dos;

        // Wrapping the body in a MimeMessage lets it be written with these format options.
        var tempMessage = new MimeMessage {Body = multipartContent};
        await tempMessage.WriteToAsync(options, targetStream);
      }
      finally
      {
        foreach (var stream in streams)
          stream.Dispose();
      }
    }
  }
}
