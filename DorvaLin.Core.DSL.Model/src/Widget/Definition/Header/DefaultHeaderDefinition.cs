/*
 * Describes the default header with a scriptable title, a command for the title, and two families
 * of action lists: view actions and general actions. Each family is split into the full list, the
 * favorites and the defaults. Every list stays null until assigned. The contribution type is an
 * enum that reads as its member with value 0 when unset.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;
using Newtonsoft.Json;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Header
{
    [WidgetDefinitionFullName("smartdesign.base.DefaultHeader")]
    public class DefaultHeaderDefinition : WidgetDefinition, IDefaultHeaderDefinition
    {
        [WidgetDefinitionProperty(DefinitionName = "title")]
        public ScriptableProperty<string> Title { get; set; }

        /// <summary>
        /// A single CommandProperty, unlike the ActionProperty lists below.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "titleAction")]
        public CommandProperty TitleAction { get; set; }

        /// <summary>
        /// The three view-level lists differ from the three Actions lists below only by key; the
        /// two families are stored independently.
        /// </summary>
        [WidgetDefinitionProperty(DefinitionName = "viewActions")]
        public IList<ActionProperty> ViewActions { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "viewActionFavorites")]
        public IList<ActionProperty> ViewActionFavorites { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "viewActionDefaults")]
        public IList<ActionProperty> ViewActionDefaults { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "actions")]
        public IList<ActionProperty> Actions { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "actionFavorites")]
        public IList<ActionProperty> ActionFavorites { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "actionDefaults")]
        public IList<ActionProperty> ActionDefaults { get; set; }

        [WidgetDefinitionProperty(DefinitionName = "contributionType")]
        public ContributionType ContributionType { get; set; }
    }
}
