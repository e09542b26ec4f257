/*
 * Options for a permissions form: the set of access rights it shows and whether its invitation
 * section is visible, which is true by default.
 */
#region

using System.Collections.Generic;
using DorvaLin.Core.DSL.ViewModel.Data.Permissions;
using DorvaLin.Core.Framework.Form;

#endregion

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions
{
    public class PermissionsFormParameter : IFormParameter
    {
        public ISet<AccessRight> VisibleAccessRights
        {
            get;
            set;
        }

        public bool InviteSectionVisible
        {
            get;
            set;
        } = true;
    }
}
