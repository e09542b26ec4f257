using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Appselection
{
    /// <summary>
    /// The app selector: the app network as tiles to start the apps from.
    /// </summary>
    [WidgetDefinitionFullName("smartdesign.appselection.AppSelector")]
    public class AppSelectorDefinition : WidgetDefinition
    {
    }
}
