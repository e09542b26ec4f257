/*
 * Captioned widget holding a mutable list of app ids. The extra base interfaces repeat ones that
 * IWidgetDefinition already inherits.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Appselection
{
    public interface IAppLauncherDefinition : IWidgetDefinition,
        IWidgetDefinitionWithVisibility,
        IBaseWidgetDefinition,
        ICaptionedItemDefinition
    {
        IList<string> AppIds { get; set; }
    }
}
