/*
 * Base for data handlers bound to one core data object. Its explicit ICoreDataHandler
 * implementations forward each lifecycle notification to a protected virtual hook: refresh, before
 * and after save, before and after saving an editable copy, and after delete. Callers going
 * through the interface therefore reach subclass overrides, and a subclass overrides only the
 * hooks it needs. Every default hook does nothing, and the async ones return an already completed
 * task.
 */
using System.Threading.Tasks;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Handler
{
	internal abstract class CoreDataHandlerBase : ICoreDataHandler
	{
		protected readonly ICoreDataObject CoreDataObject;

		protected CoreDataHandlerBase(ICoreDataObject coreDataObject)
		{
			CoreDataObject = coreDataObject;
		}

		/// <summary>
		/// Returns false with a null out value in two cases that the caller cannot tell apart: the
		/// object is not being edited, or the wrapped object is not a SavingDataObject.
		/// </summary>
		protected bool TryGetSavingDataObject(out SavingDataObject savingDataObject)
		{
			savingDataObject = null;
			if (!CoreDataObject.IsEditingObject)
			{
				return false;
			}

			savingDataObject = (CoreDataObject.WrappedDataObject as SavingDataObject);

			return savingDataObject != null;
		}

		void ICoreDataHandler.OnRefreshed()
		{
			OnRefreshed();
		}

		Task ICoreDataHandler.OnBeforeSaveAsync()
		{
			return OnBeforeSaveAsync();
		}

		Task ICoreDataHandler.OnAfterSaveAsync()
		{
			return OnAfterSaveAsync();
		}

		Task ICoreDataHandler.OnBeforeSaveEditableCopyAsync(ICoreDataObject editingCoreDataObject)
		{
			return OnBeforeSaveEditableCopyAsync(editingCoreDataObject);
		}

		Task ICoreDataHandler.OnAfterSaveEditableCopyAsync(ICoreDataObject editingCoreDataObject)
		{
			return OnAfterSaveEditableCopyAsync(editingCoreDataObject);
		}

		Task ICoreDataHandler.OnAfterDeleteAsync()
		{
			return OnAfterDeleteAsync();
		}

		protected virtual void OnRefreshed()
		{
		}

		protected virtual Task OnBeforeSaveAsync()
		{
			return Task.CompletedTask;
		}

		protected virtual Task OnAfterSaveAsync()
		{
			return Task.CompletedTask;
		}

		protected virtual Task OnBeforeSaveEditableCopyAsync(ICoreDataObject editingCoreDataObject)
		{
			return Task.CompletedTask;
		}

		protected virtual Task OnAfterSaveEditableCopyAsync(ICoreDataObject editingCoreDataObject)
		{
			return Task.CompletedTask;
		}

		protected virtual Task OnAfterDeleteAsync()
		{
			return Task.CompletedTask;
		}
	}
}
