/*
 * Parameterless request for the server's supported languages; its path and base class supply all
 * behaviour.
 */
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
  [RestPath("/languages")]
  public class GetServerSupportedLanguagesRestCall : XrmRestCall<ServerSupportedLanguageList>
  {
  }
}
