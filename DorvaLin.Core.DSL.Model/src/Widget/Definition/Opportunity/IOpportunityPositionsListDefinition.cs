/*
 * Defines a captioned list of opportunity positions with two scriptable switches that turn off
 * inline creation and inline editing.
 */
using Newtonsoft.Json;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Opportunity
{
    [JsonConverter(typeof(ScriptableDorvaLinModelInterfaceConverter))]
    public interface IOpportunityPositionsListDefinition : IListBaseDefinition, ICaptionedItemDefinition
    {
        /// <summary>
        /// Each switch is a ScriptableProperty of bool rather than a plain bool, unlike the
        /// Editable flags elsewhere.
        /// </summary>
        ScriptableProperty<bool> DisableInlineCreation { get; set; }
        ScriptableProperty<bool> DisableInlineEdit { get; set; }
    }
}
