/*
 * Requests the script libraries of one bundle. The bundle reference fills the apps path, and the
 * class exposes an ETag slot from IETagRestCall for the caller to fill.
 */
using VelreRa.Attributes;
using VelreRa.Rest;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity.Scripting;

namespace LorleRix.Backend.Rest.Common.RestCall
{
  [RestPath("apps/{ScriptBundleRef}")]
  public class GetScriptLibrariesRestCall : XrmRestCall<ScriptLibraryList>, IETagRestCall
  {
    public string ScriptBundleRef { get; }

    public string IfNoneMatchEtag { get; set; }

    public GetScriptLibrariesRestCall(string scriptBundleRef)
    {
      ScriptBundleRef = scriptBundleRef;
    }
  }
}
