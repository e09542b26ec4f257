/*
 * Base classes for v6.0 calls, in non-generic and typed-response forms with identical bodies. Both
 * send a JSON Accept header and an Accept-Language header filled from the current backend
 * language.
 */
using LorleRix.Backend.Rest.Attributes;

namespace LorleRix.Backend.Rest.Calls.Base
{
    [RestServerInterfaceVersion("v6.0")]
    [HttpHeader("Accept", "application/json")]
    [HttpHeader("Accept-Language", "{Language}")]
    public abstract class XrmRestCall : RestCall
    {
        /// <summary>
        /// Private and read only through reflection, to fill {Language}.
        /// </summary>
        private string Language => BackendLanguageResolver.Current.Language;

        /// <summary>
        /// With RestPath "/apps/icon" this yields "v6.0/apps/icon"; with no RestPath it yields
        /// "v6.0/".
        /// </summary>
        protected override string AssemblePath() => this.GetStringAttribute<RestServerInterfaceVersionAttribute>() + "/" + (this.GetStringAttribute<RestPathAttribute>()?? string.Empty).TrimStart('/');
    }
    
    [RestServerInterfaceVersion("v6.0")]
    [HttpHeader("Accept", "application/json")]
    [HttpHeader("Accept-Language", "{Language}")]
    public abstract class XrmRestCall<TResponseType> : RestCall<TResponseType>
    {
        private string Language => BackendLanguageResolver.Current.Language;

        protected override string AssemblePath() => this.GetStringAttribute<RestServerInterfaceVersionAttribute>() + "/" + (this.GetStringAttribute<RestPathAttribute>()?? string.Empty).TrimStart('/');
    }
}
