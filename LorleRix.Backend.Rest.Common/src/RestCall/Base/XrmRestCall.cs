/*
 * Untyped half of the common base for backend calls. Each request asks for JSON in the language
 * the backend language resolver currently reports, and its path is prefixed with the interface
 * version from the RestServerInterfaceVersion attribute.
 */
using VelreRa.Attributes;
using VelreRa.Extensions;
using VelreRa.Rest;
using LorleRix.Backend.Rest.Common.Attributes;
using LorleRix.Backend.Rest.Common.Util;

namespace LorleRix.Backend.Rest.Common.RestCall.Base
{
    [HttpHeader("Accept", "application/json")]
    [HttpHeader("Accept-Language", "{Language}")]
    [RestServerInterfaceVersion("v6.0")] // Can be used as from version 6.0.0
    public abstract partial class XrmRestCall : VelreRa.Rest.RestCall
    {
        private string Language => BackendLanguageResolver.Current.Language;
        protected override string AssemblePath()
        {
            var interfaceVersion = this.GetStringAttribute<RestServerInterfaceVersionAttribute>();
            // For example, v6.0 and smartsearch give v6.0/smartsearch before UseSlashesProperly.
            var path = interfaceVersion + @"/" + base.AssemblePath();
            return UseSlashesProperly(path);
        }
    }
}
