/*
 * Binds a list to a mass data context item that the subclass creates anew on every context change.
 * ApplyContext unhooks the previous item, creates and subscribes to the new one, then lets the
 * base apply the context and call LoadAsync, which loads the item under progress. Each
 * MassDataChanged event rebuilds the item view models from the item's records and passes them to
 * SetItemViewModels, which swaps them in on the main thread. OnUnload unhooks the current item.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Widget.List.Custom
{
    /// <summary>
    /// A custom list over a mass data context item that the subclass creates: the items are
    /// rebuilt from the item's records whenever its mass data changes.
    /// </summary>
    public abstract class CustomMassDataListViewModel<T, TItem> : CustomListViewModel<T, TItem>
        where T : IListBaseDefinition, ICaptionedItemDefinition
    {
        protected IMassDataContextItem CustomMassDataContextItem { get; private set; }

        protected CustomMassDataListViewModel(IMainThreadDispatcher mainThreadDispatcher, IDataObjectRepository dataObjectRepository)
            : base(mainThreadDispatcher, dataObjectRepository)
        {
        }

        /// <summary>
        /// Called when a context is applied; may return null when the list has nothing to show.
        /// </summary>
        protected abstract IMassDataContextItem CreateCustomMassDataContextItem();

        protected abstract IEnumerable<TItem> CreateItemViewModels(IEnumerable<ICoreDataObject> coreDataObjects);

        public override async Task ApplyContext(IContext context)
        {
            // The previous item's handler is removed first, so a replaced item can no longer
            // rebuild this list.
            DetachContextItem();

            CustomMassDataContextItem = CreateCustomMassDataContextItem();
            if (CustomMassDataContextItem != null)
            {
                // Subscribing before base.ApplyContext runs LoadAsync means the change raised by
                // that load is already caught.
                CustomMassDataContextItem.MassDataChanged += OnMassDataChanged;
            }

            await base.ApplyContext(context);
        }

        protected override async Task LoadAsync()
        {
            if (CustomMassDataContextItem == null)
            {
                return;
            }

            await ExecuteWithProgressAsync(() => CustomMassDataContextItem.LoadAsync());
        }

        private void OnMassDataChanged(IMassDataContextItem sender, MassDataChangedEventArgs eventArgs)
        {
            // Missing mass data yields an empty sequence, so the list is cleared rather than left
            // showing old records.
            var coreDataObjects = CustomMassDataContextItem?.MassData?.Objects ?? Enumerable.Empty<ICoreDataObject>();

            SetItemViewModels(CreateItemViewModels(coreDataObjects));
        }

        private void DetachContextItem()
        {
            if (CustomMassDataContextItem != null)
            {
                CustomMassDataContextItem.MassDataChanged -= OnMassDataChanged;
            }
        }

        public override void OnUnload()
        {
            DetachContextItem();

            base.OnUnload();
        }
    }
}
