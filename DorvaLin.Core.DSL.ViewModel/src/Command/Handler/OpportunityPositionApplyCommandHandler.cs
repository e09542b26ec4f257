/*
 * Applies an opportunity position edited in a modal record form. It resolves the form's data
 * object, dismisses negatively if that object is not a dependent OpportunityPosition, and
 * otherwise validates it. An invalid object triggers an error dialog and leaves the form open. A
 * valid one gets its pre-save hook, is marked dirty and is dismissed positively. The handler does
 * not save the object itself.
 */
using System.Threading.Tasks;
using VelreRa.Extensions;
using JetBrains.Annotations;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.DSL.ViewModel.Form;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
	[HandlerForCommand("smartdesign.opportunity.apply")]
	public class OpportunityPositionApplyCommandHandler : CommandHandler
	{
		private readonly IWindowManager _windowManager;

		public OpportunityPositionApplyCommandHandler([NotNull] IWindowManager windowManager)
		{
			_windowManager = windowManager;
		}

		protected override async Task ExecuteAsync(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
		{
			var positionCoreDataObject = sourceForm.GetCoreDataObjectFromRecordForm() as IDependentCoreDataObject;
			if (positionCoreDataObject == null || positionCoreDataObject.ObjectTypeName != ObjectTypeNames.OpportunityPosition)
			{
				// The dismissal is started but not awaited, so the handler returns straight away.
				sourceForm.DismissAsync(ModalFormResultType.Negative).Forget();
				return;
			}

			if (!await ValidatePositionAsync(sourceForm, positionCoreDataObject))
			{
				return;
			}

			// The pre-save hook runs before MarkAsDirty and before the positive dismissal, so its
			// changes are part of the object the caller gets back.
			await positionCoreDataObject.OnBeforeSaveAsync();

			positionCoreDataObject.MarkAsDirty();
			sourceForm.DismissAsync(ModalFormResultType.Positive).Forget();
		}

		private async Task<bool> ValidatePositionAsync(IFormViewModel sourceForm, ICoreDataObject coreDataObject)
		{
			var validationErrorMessage = await RecordFormValidator.GetValidationErrorAsync(sourceForm, coreDataObject);
			if (string.IsNullOrEmpty(validationErrorMessage))
			{
				return true;
			}

			// The dialog text is the generic validation header, a blank line, then the specific
			// messages from RecordFormValidator.
			string completeMessage = string.Concat(
				Strings.ErrorMessageHasValidationIssues,
				System.Environment.NewLine,
				System.Environment.NewLine,
				validationErrorMessage);

			_windowManager.ShowDialog(Strings.ErrorTitle, completeMessage);
			return false;
		}
	}
}
