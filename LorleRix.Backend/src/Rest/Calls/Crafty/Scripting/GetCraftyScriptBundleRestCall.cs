using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity.Crafty.Scripting;

namespace LorleRix.Backend.Rest.Calls.Crafty.Scripting
{
    /// <summary>
    /// Get script executable file for Crafty App.
    /// </summary>
    [RestPath("apps/{ScriptBundleRef}")]
    public class GetCraftyScriptBundleRestCall : XrmRestCall<CraftyScriptBundle>, IETagRestCall
    {
        /// <summary>
        /// This is used as given as the path segment after "apps/".
        /// </summary>
        public string ScriptBundleRef { get; }

        public string IfNoneMatchEtag { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GetCraftyScriptBundleRestCall"/> class.
        /// </summary>
        /// <param name="scriptBundleRef">Script bundle reference as returned from the Crafty description file representing the script file to load.</param>
        public GetCraftyScriptBundleRestCall(string scriptBundleRef)
        {
            ScriptBundleRef = scriptBundleRef;
        }
    }
}
