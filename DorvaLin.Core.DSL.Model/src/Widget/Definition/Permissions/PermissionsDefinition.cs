using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Permissions
{
    /// <summary>
    /// The permissions of a record: who may read and change it.
    /// </summary>
    [WidgetDefinitionFullName("smartdesign.base.Permissions")]
    public class PermissionsDefinition : WidgetDefinition
    {
    }
}
