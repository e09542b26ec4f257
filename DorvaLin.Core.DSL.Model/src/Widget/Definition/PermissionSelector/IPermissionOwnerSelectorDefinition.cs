using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.PermissionSelector
{
    /// <summary>
    /// Selects permission owners (users and groups).
    /// </summary>
    public interface IPermissionOwnerSelectorDefinition : IWidgetDefinition
    {
    }
}
