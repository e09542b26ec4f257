/*
 * Base for items held by a parent context. A definition arrives through Initialize, then a parent
 * attaches the item. Only that same parent can run the initial load or detach it. Detaching runs
 * the unload hook, which notifies the progress tracker, before the parent reference is cleared.
 * Subclasses supply the loading and may report background failures through the BackgroundError
 * event.
 */
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.Framework.Common.Progress;


namespace DorvaLin.Core.Framework.Context.Item
{
    public abstract class ContextItem : IContextItem
    {
        protected abstract Task LoadInitialAsync();
        public abstract Task LoadAsync();

        internal IParentContextReference ParentContext { get; private set; }
        public ContextItemDefinition Definition { get; private set; }
        /// <summary>
        /// Null while the item is detached, because ParentContext is null then.
        /// </summary>
        public IContextItem ImportSource => ParentContext?.GetImportSource(this);

        public IProgressTracker ProgressTracker { get; }
        public event ContextErrorEventHandler BackgroundError;

        protected ContextItem(IProgressTracker progressTracker = null)
        {
            // Without a tracker argument the item creates its own, so ProgressTracker is never
            // null.
            ProgressTracker = progressTracker ?? new ProgressTracker();
        }

        /// <summary>
        /// After initialization, Definition should NOT be null any more!
        /// </summary>
        public void Initialize(ContextItemDefinition contextItemDefinition)
        {
            Definition = contextItemDefinition;
            Initialize();
        }

        void IContextItem.AttachToContext(IParentContextReference parentContext)
        {
            // Only the first parent attaches; a later attach is ignored until the item is
            // detached.
            if (ParentContext == null)
            {
                ParentContext = parentContext;
            }
        }
        void IContextItem.DetachFromContext(IParentContextReference parentContext)
        {
            // A detach from any other parent reference does nothing, so it cannot unload this
            // item.
            if (ParentContext == parentContext)
            {
                OnUnload();
                ParentContext = null;
            }
        }

        protected virtual void Initialize()
        {
        }
        async Task IContextItem.LoadInitialAsync(IParentContextReference parentContext)
        {
            // The initial load runs only when requested by the attached parent, and never while
            // detached.
            if (ParentContext == parentContext)
            {
                await LoadInitialAsync();
            }
        }
        public virtual Task ReloadAsync()
        {
            // The default reload does nothing and completes at once.
            return Task.FromResult(true);
        }
        public virtual void AbortLoading() { }

        protected virtual void OnUnload()
        {
            ProgressTracker.OnUnload();
        }
        protected void TriggerBackgroundError(string errorMessage)
        {
            BackgroundError?.Invoke(this, new ContextErrorEventArgs(errorMessage));
        }
    }
}
