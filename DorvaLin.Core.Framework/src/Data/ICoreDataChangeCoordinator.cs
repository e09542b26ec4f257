/*
 * Internal contract for raising change events of data objects and fields. Events go through an
 * ICoreDataChangeEventOwner, either synchronously or while also finalizing deferrals
 * asynchronously. WithNoValueChange and WithSingleValueChange return IDisposable scopes for a
 * field, StartBatch and EndBatch bracket a batch that BatchInProgress reports on, and
 * ExecuteDeferral pairs an async deferral with its event arguments.
 */
using System;
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Data
{
    internal interface ICoreDataChangeCoordinator
    {
        void RaiseChangeEvent<TEventOwner, TEventArgs>(TEventOwner eventOwner, TEventArgs eventArgs)
            where TEventOwner : ICoreDataChangeEventOwner<TEventArgs>
            where TEventArgs : CoreDataChangedEventArgs;

        Task RaiseChangeEventAndFinalizeDeferralsAsync<TEventOwner, TEventArgs>(TEventOwner eventOwner, TEventArgs eventArgs)
            where TEventOwner : ICoreDataChangeEventOwner<TEventArgs>
            where TEventArgs : CoreDataChangedEventArgs;

        void RaiseValueChange(ICoreField coreField, ValueChangedEventArgs eventArgs);

        IDisposable WithNoValueChange(ICoreField coreField);

        IDisposable WithSingleValueChange(ICoreField coreField, bool cachedMode);

        bool BatchInProgress { get; }

        void StartBatch();

        void EndBatch(ICoreDataObject coreDataObject);

        void ExecuteDeferral(CoreDataChangedEventArgs eventArgs, Func<Task> deferral);

        Task FinalizeAllDeferralsAsync();
    }
}
