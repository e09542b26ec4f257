/*
 * Describes a list of grouped values read from a GroupedValueProperty source, with an input field,
 * switches for empty entries and multiselect, a caption and an auto-hide mode.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;
using Newtonsoft.Json;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.List
{
    [WidgetDefinitionFullName("smartdesign.base.GroupedValuesList")]
    public class GroupedValuesListDefinition : ListBaseDefinition, IGroupedValuesListDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "inputField")]
        public FieldProperty InputField { get; set; }

        /// <summary>
        /// Both switches are plain bools and read false when unset.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "hideEmptyEntries")]
        public bool HideEmptyEntries { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "considerMultiselect")]
        public bool ConsiderMultiselect { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "dataSource")]
        public GroupedValueProperty DataSource { get; set; }

        /// <summary>
        /// A plain string here, whereas EmbeddedListDefinition and LinkListGroupedByRolesDefinition
        /// use a TranslationProperty for the same key.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "emptyListMessage")]
        public string EmptyListMessage { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public TranslationProperty Caption { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "autoHide")]
        public AutoHideMode AutoHide { get; set; }
    }
}
