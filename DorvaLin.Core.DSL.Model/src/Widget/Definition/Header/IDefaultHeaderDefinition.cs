/*
 * Defines the default form header with a scriptable title, a title command, two groups of action
 * lists and a contribution setting. It also takes on visibility through
 * IWidgetDefinitionWithVisibility.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Header
{
    [JsonConverter(typeof(ScriptableDorvaLinModelInterfaceConverter))]
    public interface IDefaultHeaderDefinition : IFormHeaderDefinition, IWidgetDefinitionWithVisibility
    {
        ScriptableProperty<string> Title { get; set; }
        CommandProperty TitleAction { get; set; }
        /// <summary>
        /// Each action group, view actions and general actions, comes as three separate lists.
        /// Nothing in this interface keeps favorites or defaults consistent with the main list, so
        /// whoever fills them must do that.
        /// </summary>
        IList<ActionProperty> ViewActions { get; set; }
        IList<ActionProperty> ViewActionFavorites { get; set; }
        IList<ActionProperty> ViewActionDefaults { get; set; }
        IList<ActionProperty> Actions { get; set; }
        IList<ActionProperty> ActionFavorites { get; set; }
        IList<ActionProperty> ActionDefaults { get; set; }
        ContributionType ContributionType { get; set; }
    }
}
