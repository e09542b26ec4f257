/*
 * Describes a list of links grouped by roles, with a mass data source, a separate search filter of
 * the same property type, an empty-list message, a caption and an auto-hide mode. As a list
 * definition, it also inherits EntryAction.
 */
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;
using Newtonsoft.Json;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.List
{
    [WidgetDefinitionFullName("smartdesign.base.LinkListGroupedByRoles")]
    public class LinkListGroupedByRolesDefinition : ListBaseDefinition, ILinkListGroupedByRolesDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "emptyListMessage")]
        public TranslationProperty EmptyListMessage { get; set; }

        /// <summary>
        /// Held apart from DataSource even though both are MassDataContextItemProperty values.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "searchFilter")]
        public MassDataContextItemProperty SearchFilter { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "dataSource")]
        public MassDataContextItemProperty DataSource { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "caption")]
        public TranslationProperty Caption { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "autoHide")]
        public AutoHideMode AutoHide { get; set; }
    }
}
