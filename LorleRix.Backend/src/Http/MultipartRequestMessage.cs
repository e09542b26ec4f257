/*
 * Holds the parts of a multipart request, together with a boundary fixed at construction from a
 * fresh GUID so each message gets its own boundary.
 */
using System;

namespace LorleRix.Backend.Http
{
  public class MultipartRequestMessage
  {
    public string BoundaryName { get; }
    public MultipartRequestPart[] Parts { get; }

    public MultipartRequestMessage(MultipartRequestPart[] parts)
    {
      Parts = parts;
      BoundaryName = GenerateBoundaryName();
    }

    private string GenerateBoundaryName()
    {
      return Guid.NewGuid().ToString();
    }
  }
}
