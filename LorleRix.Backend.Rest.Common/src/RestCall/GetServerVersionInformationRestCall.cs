/*
 * Parameterless request for the server's version information, defined entirely by its path and
 * base class.
 */
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
  [RestPath("/version/server")]
  public class GetServerVersionInformationRestCall : XrmRestCall<ServerVersionInformation>
  {
  }
}
