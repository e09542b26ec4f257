/*
 * Answers permission questions: any permission counts as both participant and owner, and a special
 * role exists only when the permission's own HasRole reports one.
 */
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.ViewModel.Service;

namespace DorvaLin.Core.DSL.Customer.Implementation.Security
{
    public class GwPermissionDecision : IPermissionDecision
    {
        public bool IsParticipant(Permission permission)
        {
            return true;
        }

        public bool IsPermissionOwner(Permission permission)
        {
            return true;
        }

        public bool HasSpecialRole(Permission permission)
        {
			return permission.HasRole();
        }


    }

}
