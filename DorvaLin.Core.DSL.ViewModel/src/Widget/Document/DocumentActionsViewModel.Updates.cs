/*
 * Three members of the document actions view model: one writes the automatic edit comment into a
 * clone of the document and saves it through the repository, one refreshes action states and the
 * archive-opening hook registration, and one forwards the hook's external check-in call.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Features.FileActivation;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Widget;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Document
{
	public sealed partial class DocumentActionsViewModel : WidgetViewModel, IArchiveDocumentFileOpeningHook
	{
		private async Task UpdateModifyTimeAsync()
		{
			// Edits go through a clone so the bound CoreDataObject stays untouched until the
			// repository update succeeds.
			var editableCoreDataObject = _coreDataObjectFactory.CloneForEditing(CoreDataObject);
			// Only the comment field is written, always with the same resource string.
			editableCoreDataObject[FieldNames.Document.Comment].SetValue(Strings.DocumentActionAutomaticEditComment);
			await _dataObjectRepository.UpdateAsync(editableCoreDataObject);
		}
		private async Task UpdateActionStateIndividuallyAsync()
		{
			// Action states are refreshed before the hook registration is re-evaluated.
			await UpdateActionStatesAsync();
			await UpdateDocumentHookRegistrationAsync();
		}

		/// <summary>
		/// This explicit interface implementation is reachable only through
		/// IArchiveDocumentFileOpeningHook and delegates to the class's own
		/// HandleExternalCheckInAsync.
		/// </summary>
		async Task<ArchiveDocumentFileOpeningResult> IArchiveDocumentFileOpeningHook.HandleExternalCheckInAsync(VelreRa.Storage.ICrossPlatformFile file)
		{
			return await HandleExternalCheckInAsync(file);
		}
	}
}
