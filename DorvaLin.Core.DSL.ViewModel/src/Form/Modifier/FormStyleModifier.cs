using System;
using DorvaLin.Core.DSL.ViewModel.Widget.Embedded;
using DorvaLin.Core.DSL.ViewModel.Widget.Layout;
using DorvaLin.Core.DSL.ViewModel.Widget.Layout.Parts;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Form.Modifier
{
	/// <summary>
	///     <see cref="FormModifier" /> for changing the <see cref="FormStyle" /> of a form.
	///     Record forms, content form ids and content root widgets get <see cref="FormStyle.Content" />
	///     unless a style is set in the form parameters.
	/// </summary>
	[FormModifier]
	public class FormStyleModifier : FormModifier
	{
		/// <inheritdoc />
		public override void OnAfterFormCreated(IFormViewModel formViewModel)
		{
			// An explicit style in the form parameters always wins over the record, id and
			// root-widget checks below.
			if (formViewModel.Parameters.Style.HasValue)
			{
				formViewModel.Style = formViewModel.Parameters.Style.Value;
			}
			// A record opened with its list (OpenRecordWithList, as links, searches and dossiers open one) is a record form too.
			else if (formViewModel.IsRecordForm() || formViewModel.SourceIntent?.Id == "smartdesign.base.OpenRecordWithList" || IsContentFormId(formViewModel.Definition?.Id) || IsContentRootWidget(formViewModel.RootWidget))
			{
				// Forms matching none of the conditions keep whatever style they already had.
				formViewModel.Style = FormStyle.Content;
			}
		}

		/// <summary>
		/// Ids ending in ".Settings" or ".Cockpit" count as content forms, except the one cockpit
		/// id excluded by exact ordinal match.
		/// </summary>
		private bool IsContentFormId(string formId)
			=> !string.IsNullOrEmpty(formId)
			   && (formId.EndsWith(".Settings", StringComparison.Ordinal)
				   || (formId.EndsWith(".Cockpit", StringComparison.Ordinal)
					   && formId != "smartdesign.cockpit.mobile.Cockpit"));

		/// <summary>
		///     Determines if the root widget is a content widget.<br />
		///     Currently these are <see cref="ZLayoutViewModel" />, <see cref="AssistantViewModel" />, <see cref="PartsViewModel" /> and
		///     <see cref="IWebViewModel" />
		/// </summary>
		private bool IsContentRootWidget(WidgetViewModel rootWidget)
			=> rootWidget is ZLayoutViewModel
			   || rootWidget is AssistantViewModel
			   || rootWidget is PartsViewModel
			   || rootWidget is IWebViewModel;
	}
}
