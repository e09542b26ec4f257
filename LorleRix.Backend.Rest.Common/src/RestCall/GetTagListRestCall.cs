/*
 * Parameterless request for the tag list, defined by its path alone.
 */
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
  [RestPath("tags/list")]
  public class GetTagListRestCall : XrmRestCall<TagList>
  {
  }
}
