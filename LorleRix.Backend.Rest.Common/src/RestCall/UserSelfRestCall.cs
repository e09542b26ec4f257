/*
 * Fetches the current user, always with the include-privileged-operations parameter and with the
 * licensed-modules flag bound to IncludeLicensedModules.
 */
using VelreRa.Attributes;
using VelreRa.Rest;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [RestPath("/user/self")]
    [QueryParameter("include-privileged-operations")]
    [QueryFlag("include-licensed-modules", "IncludeLicensedModules")]
    public class UserSelfRestCall : XrmRestCall<CurrentUserObject>, IETagRestCall
	{
        public string IfNoneMatchEtag { get; set; }
		public bool IncludeLicensedModules { get; set; }
    }
}
