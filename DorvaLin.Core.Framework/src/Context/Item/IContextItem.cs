/*
 * Declares the base context item: its definition, its import source, loading, reloading, aborting,
 * a progress tracker and a background error event. Attach, detach and initial load take the parent
 * context reference and are internal, so code outside this assembly cannot call them.
 */
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Context.Processor;
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Context.Item
{
    public interface IContextItem
    {
        ContextItemDefinition Definition { get; }
        IContextItem ImportSource { get; }
        internal void AttachToContext(IParentContextReference parentContext);
        internal void DetachFromContext(IParentContextReference parentContext);
        internal Task LoadInitialAsync(IParentContextReference parentContext);
        Task LoadAsync();
        Task ReloadAsync();
        void AbortLoading();
        IProgressTracker ProgressTracker { get; }
        event ContextErrorEventHandler BackgroundError;
    }
}
