using System.Threading.Tasks;
using DorvaLin.Core.Base.Logging;
using DorvaLin.Core.Base.Resource.Magic;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Action.Document;
using DorvaLin.Core.DSL.ViewModel.Action;
using DorvaLin.Core.DSL.ViewModel.Features.ActionChoice;
using DorvaLin.Core.DSL.ViewModel.Features.FileActivation;
using DorvaLin.Core.DSL.ViewModel.Features.Widget;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.Framework.Common.Attribute;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.DataBinding;
using DorvaLin.Core.Framework.DataBinding.Repository;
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
			editableCoreDataObject[FieldNames.Document.Comment].SetValue(Strings.DocumentActionAutomaticEditComment);
			await _dataObjectRepository.UpdateAsync(editableCoreDataObject);
		}
		private async Task UpdateDocumentHookRegistrationAsync()
		{
			// The hook is registered only while the document is both editable and downloaded;
			// otherwise any existing registration is disposed.
			var isEditableAndDownloaded = await EditableAndDownloaded();

			if (isEditableAndDownloaded)
			{
				// Registering again is skipped so repeated state updates never stack more than one
				// registration for this widget.
				if (_archiveDocumentFileOpeningHookRegistration == null)
				{
					_archiveDocumentFileOpeningHookRegistration = _archiveDocumentFileOpeningService
						.RegisterHook(this);
				}
			}
			else
			{
				if (_archiveDocumentFileOpeningHookRegistration != null)
				{
					_archiveDocumentFileOpeningHookRegistration.Dispose();
					// Cleared after disposal so the next editable state can register afresh.
					_archiveDocumentFileOpeningHookRegistration = null;
				}
			}
		}

		private async Task UpdateActionStateIndividuallyAsync()
		{
			// Action states are refreshed before the hook registration is re-evaluated.
			await UpdateActionStatesAsync();
			await UpdateDocumentHookRegistrationAsync();
		}

		async Task<ArchiveDocumentFileOpeningResult> IArchiveDocumentFileOpeningHook.HandleExternalCheckInAsync(VelreRa.Storage.ICrossPlatformFile file)
		{
			return await HandleExternalCheckInAsync(file);
		}
	}
}
