/*
 * A widget definition with no members of its own. It serves as the base for selector definitions.
 */
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Internal
{
    public class PermissionOwnerListSelectorDefinition : WidgetDefinition
    {
    }
}
