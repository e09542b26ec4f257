/*
 * Definition for the opportunity positions list. It maps the "caption", "disableInlineCreation"
 * and "disableInlineEdit" properties from the definition, and implements both interfaces that
 * share its name.
 */
using DorvaLin.Core.DSL.Model.Widget.Attribute;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.List
{
	[WidgetDefinitionFullName("smartdesign.opportunity.OpportunityPositionsList")]
	public class OpportunityPositionsListDefinition : ListBaseDefinition, IOpportunityPositionsListDefinition, Opportunity.IOpportunityPositionsListDefinition
	{
		[WidgetDefinitionProperty(DefinitionName = "caption")]
		public TranslationProperty Caption { get; set; }

		[WidgetDefinitionProperty(DefinitionName = "disableInlineCreation")]
		public ScriptableProperty<bool> DisableInlineCreation { get; set; }

		[WidgetDefinitionProperty(DefinitionName = "disableInlineEdit")]
		public ScriptableProperty<bool> DisableInlineEdit { get; set; }

		/// <summary>
		/// Unless it is set otherwise, selecting an entry fires the intent
		/// "smartdesign.opportunity.OpenOpportunityPosition".
		/// </summary>
		public override ActionProperty EntryAction { get; set; } = new IntentProperty("smartdesign.opportunity.OpenOpportunityPosition");
	}
}
