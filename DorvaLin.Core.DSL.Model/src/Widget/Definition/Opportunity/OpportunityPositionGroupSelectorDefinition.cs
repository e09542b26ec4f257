/*
 * Registers the opportunity position group selector under its widget name. The definition adds no
 * properties of its own, so only its type and widget name identify it.
 */
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Opportunity
{
    /// <summary>
    /// Selects the group of opportunity positions shown.
    /// </summary>
    public interface IOpportunityPositionGroupSelectorDefinition : IWidgetDefinition
    {
    }

    [WidgetDefinitionFullName("smartdesign.opportunity.OpportunityPositionGroupSelector")]
    public class OpportunityPositionGroupSelectorDefinition : WidgetDefinition, IOpportunityPositionGroupSelectorDefinition
    {
    }
}
