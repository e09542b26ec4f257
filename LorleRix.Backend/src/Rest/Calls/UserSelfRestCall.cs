/*
 * Requests user/self as a CurrentUserObject. It adds an include-privileged-operations query
 * parameter and an include-licensed-modules flag bound to IncludeLicensedModules, and carries an
 * IfNoneMatchEtag value.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("user/self")]
    [QueryParameter("include-privileged-operations")]
    [QueryFlag("include-licensed-modules", nameof(IncludeLicensedModules))]
    public class UserSelfRestCall : XrmRestCall<CurrentUserObject>, IETagRestCall
    {
        public string IfNoneMatchEtag { get; set; }

        public bool IncludeLicensedModules { get; set; }
    }
}
