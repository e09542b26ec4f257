/*
 * Describes one multipart part: the file whose contents are streamed, the form field name, and the
 * media type split into main and sub type, e.g. "text" and "plain".
 */
using VelreRa.Storage;

namespace LorleRix.Backend.Http
{
  public class MultipartRequestPart
  {
    public ICrossPlatformFile File { get; }
    public string Name { get; }
    public string MediaType { get; }
    public string SubMediaType { get; }

    public MultipartRequestPart(ICrossPlatformFile file, string name, string mediaType, string subMediaType)
    {
      File = file;
      Name = name;
      MediaType = mediaType;
      SubMediaType = subMediaType;
    }
  }
}
