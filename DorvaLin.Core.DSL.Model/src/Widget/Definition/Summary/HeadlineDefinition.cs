/*
 * Describes the headline widget: a title and a subtitle, further child widgets and an auto-hide
 * mode, bound to the definition keys in the attributes.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;
using Newtonsoft.Json;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Summary
{
    [WidgetDefinitionFullName("smartdesign.base.Headline")]
    public class HeadlineDefinition : WidgetDefinition, IHeadlineDefinition
    {
        /// <summary>
        /// Typed as IAbstractFieldDefinition, so the title and subtitle are definitions, not plain
        /// texts.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "title")]
        public IAbstractFieldDefinition Title { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "subTitle")]
        public IAbstractFieldDefinition SubTitle { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "children")]
        public IList<IBaseWidgetDefinition> Children { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "autoHide")]
        public AutoHideMode AutoHide { get; set; }
    }
}
