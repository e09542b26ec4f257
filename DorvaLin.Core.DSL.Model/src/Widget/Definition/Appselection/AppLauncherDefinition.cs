/*
 * Describes a widget that launches apps. It holds a list of app ids and a translated caption, and
 * the class and each property are tagged with the names they carry in a widget definition.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Appselection
{
    [WidgetDefinitionFullName("smartdesign.base.AppLauncher")]
    public class AppLauncherDefinition : WidgetDefinition, IAppLauncherDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "appIds")]
        public IList<string> AppIds { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public TranslationProperty Caption { get; set; }
    }
}
