/*
 * A list definition with scriptable flags that turn off inline creation and inline editing of
 * entries.
 */
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.List
{
	public interface IOpportunityPositionsListDefinition : IListBaseDefinition
	{
		ScriptableProperty<bool> DisableInlineCreation { get; set; }

		ScriptableProperty<bool> DisableInlineEdit { get; set; }
	}
}
