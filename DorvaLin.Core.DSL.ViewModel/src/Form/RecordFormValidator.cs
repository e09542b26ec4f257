using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Common.Validation.Data;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using LorleRix.DomainEntity.Schema;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Form
{
	public static class RecordFormValidator
	{
		/// <summary>
		/// Validates the DSL form for any issues. If no issues are present, returns an empty string. Otherwise,
		/// returns an human readable error message.
		/// </summary>
		/// <param name="formViewModel">The form that should be validated.</param>
		/// <param name="coreDataObject">The data object that should be validated.</param>
		/// <returns>An empty string if the form is valid, otherwise a human readable error message.</returns>
		public static async Task<string> GetValidationErrorAsync(IFormViewModel formViewModel, ICoreDataObject coreDataObject)
		{
			// Data issues are gathered before widget issues, so within a source a data issue comes
			// first and wins the single message slot.
			var dataValidationIssues = await CollectDataValidationIssuesAsync(coreDataObject);
			var widgetValidationIssues = await CollectWidgetValidationIssuesAsync(formViewModel);

			var validationIssues = dataValidationIssues.Concat(widgetValidationIssues);

			var errorCollection = validationIssues.Where(validationIssue => validationIssue.Level == ValidationIssueLevel.Error);

			// Issues are grouped by source and sorted by it ignoring case, so the message lists
			// each source once, in the current culture's alphabetical order.
			var groupedValidationIssues = errorCollection.GroupBy(validationIssue => validationIssue.Source).OrderBy(validationIssue => validationIssue.Key, StringComparer.CurrentCultureIgnoreCase);

			var errorBuilder = new StringBuilder();
			foreach (var groupedValidationIssue in groupedValidationIssues)
			{
				// Only the first error of each source is reported; later errors from the same
				// source are dropped from the message.
				var validationIssue = groupedValidationIssue.FirstOrDefault();

				if (validationIssue == null)
					continue;

				if (string.IsNullOrEmpty(validationIssue.Source))
				{
					errorBuilder.AppendLine("• " + validationIssue.Message);
				}
				else
				{
					errorBuilder.AppendLine("• " + validationIssue.Source + ": " + validationIssue.Message);
				}
			}

			// Trim removes the trailing line break from the last AppendLine, and an error-free
			// result is an empty string.
			return errorBuilder.ToString().Trim();
		}

		private static async Task<IEnumerable<ValidationIssue>> CollectDataValidationIssuesAsync(
			ICoreDataObject coreDataObject
		)
		{
			// A null data object contributes no issues rather than failing the validation.
			var dataValidationIssues = coreDataObject != null
				? await coreDataObject.ValidateAsync()
				: Enumerable.Empty<ValidationIssue>();
			return dataValidationIssues;
		}


		private static async Task<IEnumerable<ValidationIssue>> CollectWidgetValidationIssuesAsync(IFormViewModel sourceForm)
		{
			// A null form contributes no issues, so validating only the data object is possible.
			var widgetValidationIssues = sourceForm != null
				? await sourceForm.ValidateAsync()
				: Enumerable.Empty<ValidationIssue>();
			return widgetValidationIssues;
		}
	}
}
