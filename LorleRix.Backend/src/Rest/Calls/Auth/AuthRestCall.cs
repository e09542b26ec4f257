/*
 * Base classes for v2 auth calls, in non-generic and typed-response forms with identical bodies.
 * Both send a JSON Accept header and an Accept-Language header taken from the current backend
 * language.
 */
using LorleRix.Backend.Rest.Attributes;

namespace LorleRix.Backend.Rest.Calls.Auth
{
    [RestServerInterfaceVersion("v2")]
    [HttpHeader("Accept", "application/json")]
    [HttpHeader("Accept-Language", "{Language}")]
    public abstract class AuthRestCall : RestCall
    {
        /// <summary>
        /// Private and read only through reflection, where it fills the {Language} header
        /// placeholder.
        /// </summary>
        private string Language => BackendLanguageResolver.Current.Language;

        /// <summary>
        /// Leading slashes are trimmed, so "/sessions" still gives "v2/sessions".
        /// </summary>
        protected override string AssemblePath() => this.GetStringAttribute<RestServerInterfaceVersionAttribute>() + "/" + (this.GetStringAttribute<RestPathAttribute>()?? string.Empty).TrimStart('/');
    }
    
    [RestServerInterfaceVersion("v2")]
    [HttpHeader("Accept", "application/json")]
    [HttpHeader("Accept-Language", "{Language}")]
    public abstract class AuthRestCall<TResponseType> : RestCall<TResponseType>
    {
        private string Language => BackendLanguageResolver.Current.Language;

        protected override string AssemblePath() => this.GetStringAttribute<RestServerInterfaceVersionAttribute>() + "/" + (this.GetStringAttribute<RestPathAttribute>()?? string.Empty).TrimStart('/');
    }
}
