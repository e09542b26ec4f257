/*
 * Internal contract for a core data object that may wrap a saving data object. It offers field
 * lookup by name, link and complex value handlers, and a flag for batched changes. It also raises
 * change events, with or without finalizing deferrals, and has hooks for refresh, save, saving an
 * editable copy and delete.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data.Handler.ComplexValue;
using DorvaLin.Core.Framework.Data.Handler.Link;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data {
    internal interface IWrappingCoreDataObject : ICoreDataObject, ICoreXrmObject {
        GUID TransientNewGguid { get; }

        bool TryGetWrappedSavingDataObject(out ISavingDataObject savingDataObject);
        IWrappingCoreField GetField(FieldName fieldName);

        ICoreInternalLinkHandler InternalLinks { get; }
        ICoreComplexValueHandler ComplexValues { get; }

        bool IsBatchedChangeInProgress { get; }

        /// <summary>
        /// The constraints tie each owner to its own event-args type; an IWrappingCoreField, for
        /// example, fits with ValueChangedEventArgs.
        /// </summary>
        void RaiseChangeEvent<TEventOwner, TEventArgs>(TEventOwner eventOwner, TEventArgs eventArgs)
            where TEventOwner : ICoreDataChangeEventOwner<TEventArgs>
            where TEventArgs : CoreDataChangedEventArgs;

        Task RaiseChangeEventAndFinalizeDeferralsAsync<TEventOwner, TEventArgs>(TEventOwner eventOwner, TEventArgs eventArgs)
            where TEventOwner : ICoreDataChangeEventOwner<TEventArgs>
            where TEventArgs : CoreDataChangedEventArgs;

        void ExecuteDeferral(CoreDataChangedEventArgs eventArgs, System.Func<Task> deferral);

        /// <summary>
        /// Called when the data object has been refreshed
        /// </summary>
        void OnRefreshed();

        Task OnBeforeSaveAsync();
        Task OnAfterSaveAsync();
        Task OnBeforeSaveEditableCopyAsync(IWrappingCoreDataObject editingCoreDataObject);
        Task OnAfterSaveEditableCopyAsync(IWrappingCoreDataObject editingCoreDataObject);
        
        Task OnAfterDeleteAsync();
    }
}
