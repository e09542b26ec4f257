using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Internal
{
    /// <summary>
    /// Selects users among the permission owners.
    /// </summary>
    public interface IUserSelectorDefinition : IWidgetDefinition
    {
    }
}
