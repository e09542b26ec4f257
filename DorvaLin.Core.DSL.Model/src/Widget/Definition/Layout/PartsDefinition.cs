/*
 * Describes a parts layout made of one fixed-position widget, a list of parts and a visibility
 * mode. It has no Children property; GetChildren builds that combined view on demand.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;
using Newtonsoft.Json;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Layout
{
    [WidgetDefinitionFullName("smartdesign.base.Parts")]
    public class PartsDefinition : WidgetDefinition, IPartsDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "fixedPositionContent")]
        public IBaseWidgetDefinition FixedPositionContent { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "parts")]
        public IList<IBaseWidgetDefinition> Parts { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "partsVisibilityMode")]
        public PartsVisibilityMode PartsVisibilityMode { get; set; }

        /// <summary>
        /// Yields the fixed content first, then each part in list order, dropping nulls, and treats
        /// a null Parts as empty. For example, a null fixed content and parts [a, null, b] yield a,
        /// b. The fixed content and the Parts reference are read at call time, but the list items
        /// are enumerated lazily.
        /// </summary>
        public IEnumerable<IBaseWidgetDefinition> GetChildren()
        {
            return new[] { FixedPositionContent }
                .Concat(Parts ?? Enumerable.Empty<IBaseWidgetDefinition>())
                .Where(child => child != null);
        }
    }
}
