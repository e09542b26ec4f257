/*
 * Offers a list of link roles for selection together with the command supplied for role selection;
 * the given roles are copied into a new list at construction.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.LinkListGroupedByRoles
{
	public class LinkListTargetRoleSelectorViewModel : WidgetViewModel
	{
		public IList<LinkListTargetRole> Roles { get; set; }
		public IAsyncCommand OnRoleSelected { get; }

		public LinkListTargetRoleSelectorViewModel(IEnumerable<LinkListTargetRole> roles, IAsyncCommand onRoleSelected)
		{
			Roles = new List<LinkListTargetRole>(roles);
			OnRoleSelected = onRoleSelected;
		}
	}
}
