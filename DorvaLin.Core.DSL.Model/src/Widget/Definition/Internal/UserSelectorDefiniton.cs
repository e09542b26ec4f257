/*
 * Registers the user selector under "dorvalin.internal.UserSelector", reusing the members of its
 * base class.
 */
using DorvaLin.Core.DSL.Model.Widget.Attribute;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Internal
{
	[WidgetDefinitionFullName("dorvalin.internal.UserSelector")]
	public class UserSelectorDefiniton : PermissionOwnerListSelectorDefinition, IUserSelectorDefinition
	{
	}
}
