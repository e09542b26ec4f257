/*
 * Describes a record summary container with a caption, description and progress, each of which may
 * be scripted, plus a headline and a record-type icon toggle.
 */
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.Model.Widget.Definition.Summary
{
	public interface IRecordSummaryDefinition : IContainerDefinition
	{
		ScriptableProperty<string> Caption { get; set; }

		ScriptableProperty<string> Description { get; set; }

		/// <summary>
		/// Nullable, so a summary can carry no progress value.
		/// </summary>
		ScriptableProperty<int?> Progress { get; set; }

		IHeadlineDefinition Headline { get; set; }

		bool ShowRecordTypeIcon { get; set; }
	}
}
