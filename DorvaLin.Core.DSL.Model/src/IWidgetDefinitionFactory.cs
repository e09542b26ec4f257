/*
 * Contract for creating a widget definition from its registered full name.
 */
using DorvaLin.Core.DSL.Model.Widget.Definition;

namespace DorvaLin.Core.DSL.Model
{
	public interface IWidgetDefinitionFactory
	{
		IBaseWidgetDefinition CreateWidgetDefinition(string fullName);
	}
}
