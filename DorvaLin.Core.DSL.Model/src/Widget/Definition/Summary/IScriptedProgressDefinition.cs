/*
 * Describes a widget whose progress value and color may be scripted, with an optional height given
 * in pixels.
 */
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Summary
{
	public interface IScriptedProgressDefinition : IWidgetDefinition
	{
		/// <summary>
		/// Nullable, so a definition can leave the height unset.
		/// </summary>
		int? HeightInPixels { get; set; }

		ScriptableProperty<int?> Value { get; set; }

		ScriptableProperty<ColorProperty> Color { get; set; }
	}
}
