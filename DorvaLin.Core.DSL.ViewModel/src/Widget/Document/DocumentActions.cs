/*
 * Keeps an ordered list of document action view models, exposes it as an enumerable, observable
 * collection, and owns the flow layouter that arranges them. Adding or clearing actions raises a
 * Reset collection change and then requests a relayout through the main-thread dispatcher. A
 * Visibility change on any registered action requests only a relayout. BatchActionChanges hands
 * out a disposable that records changes as flags while it is open; disposing it closes the batch
 * and then sends the deferred notifications.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Document
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;

    using DorvaLin.Core.DSL.ViewModel.Widget.Layout.Layouter;
    using DorvaLin.Core.Framework.Common.Binding;
    using DorvaLin.Core.Framework.Common.Threading;
    using DorvaLin.Core.Framework.Widget.Container;
    using DorvaLin.Core.Framework.Widget.Container.Layouter;

    public class DocumentActions : BaseViewModel, IEnumerable<DocumentActionViewModel>, INotifyCollectionChanged, ILayoutableContainerViewModel
    {
        #region Constants

        private const int ACTION_BUTTONS_MIN_WIDTH = 128;

        #endregion

        #region Fields

        private readonly IList<DocumentActionViewModel> _actionList = new List<DocumentActionViewModel>();
        /// <summary>
        /// Holds one listener per added action; Clear disposes all of them and empties the list.
        /// </summary>
        private readonly IList<IDisposable> _actionVisibilityListeners = new List<IDisposable>();

        private readonly IMainThreadDispatcher _mainThreadDispatcher;

        /// <summary>
        /// Exposed through Layouter; ACTION_BUTTONS_MIN_WIDTH is passed in as the minimum child
        /// width.
        /// </summary>
        private readonly FixedHeightEqualWidthFlowLayouter _layouter = new FixedHeightEqualWidthFlowLayouter(48)
        {
            MinChildWidth = ACTION_BUTTONS_MIN_WIDTH
        };

        /// <summary>
        /// Non-null only while a batch is open; both notification methods check it to decide
        /// whether to defer or notify now.
        /// </summary>
        private ActionChangeBatchDisposable _actionChangeBatch;

        #endregion

        #region Public Events

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        #endregion

        #region Constructors

        public DocumentActions(IMainThreadDispatcher mainThreadDispatcher)
        {
            _mainThreadDispatcher = mainThreadDispatcher;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Appends without checking for duplicates, so adding the same action twice lists it twice
        /// and registers two listeners.
        /// </summary>
        public void Add(DocumentActionViewModel action)
        {
            _actionList.Add(action);
            RegisterActionVisibility(action);

            OnCollectionChanged();
        }

        /// <summary>
        /// Listeners are disposed before the list is emptied, so removed actions can no longer
        /// request relayouts.
        /// </summary>
        public void Clear()
        {
            UnregisterActionVisibilities();

            _actionList.Clear();

            OnCollectionChanged();
        }

        /// <summary>
        /// A Reset carries no item details, so subscribers must re-read the whole collection.
        /// </summary>
        protected virtual void OnCollectionChanged()
        {
            if (_actionChangeBatch != null)
            {
                _actionChangeBatch.ActionsChanged = true;
            }
            else
            {
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));

                _mainThreadDispatcher.Invoke(() => _layouter.Relayout());
            }
        }

        /// <summary>
        /// Only the state of existing actions changed, so no CollectionChanged event is raised,
        /// just a relayout.
        /// </summary>
        protected virtual void OnActionStatesChanged()
        {
            if (_actionChangeBatch != null)
            {
                _actionChangeBatch.ActionStatesChanged = true;
            }
            else
            {
                _mainThreadDispatcher.Invoke(() => _layouter.Relayout());
            }
        }

        /// <summary>
        /// Clear also raises a final Reset, unless a batch is still open.
        /// </summary>
        public override void OnUnload()
        {
            _layouter.OnUnload();
            Clear();

            base.OnUnload();
        }

        /// <summary>
        /// Calls made while a batch is open get the same object back. Example: inside using
        /// (BatchActionChanges()) { Clear(); Add(a); Add(b); }, three notifications collapse into
        /// one Reset and one relayout at dispose.
        /// </summary>
        public IDisposable BatchActionChanges()
        {
            if (_actionChangeBatch == null)
            {
                _actionChangeBatch = new ActionChangeBatchDisposable(
                    OnBatchFinishedWithActionChanges,
                    OnBatchFinishedWithActionStateChanges,
                    OnBatchFinishedWithoutChanges);
            }

            return _actionChangeBatch;
        }

        /// <summary>
        /// Nulling the field first makes OnCollectionChanged notify at once instead of setting the
        /// flag again.
        /// </summary>
        private void OnBatchFinishedWithActionChanges()
        {
            _actionChangeBatch = null;
            OnCollectionChanged();
        }

        private void OnBatchFinishedWithActionStateChanges()
        {
            _actionChangeBatch = null;
            OnActionStatesChanged();
        }

        private void OnBatchFinishedWithoutChanges()
        {
            _actionChangeBatch = null;
        }

        private void RegisterActionVisibility(DocumentActionViewModel action)
        {
            // The listener fires OnActionVisibilityChanged whenever this action's Visibility
            // property changes.
            var visibilityListener = PropertyListener.Create(action, viewModel => viewModel.Visibility, OnActionVisibilityChanged);
            _actionVisibilityListeners.Add(visibilityListener);
        }

        private void UnregisterActionVisibilities()
        {
            foreach (var actionVisibilityListener in _actionVisibilityListeners)
            {
                actionVisibilityListener.Dispose();
            }

            _actionVisibilityListeners.Clear();
        }

        private void OnActionVisibilityChanged()
        {
            OnActionStatesChanged();
        }

        #endregion

        #region Private Types & Interfaces

        private class ActionChangeBatchDisposable : IDisposable
        {
            #region Fields

            private readonly Action _actionChangesAction;
            private readonly Action _actionStateChangesAction;
            private readonly Action _batchWithoutChangesAction;

            #endregion

            #region Constructors

            public ActionChangeBatchDisposable(Action actionChangesAction, Action actionStateChangesAction, Action batchWithoutChangesAction)
            {
                _actionChangesAction = actionChangesAction;
                _actionStateChangesAction = actionStateChangesAction;
                _batchWithoutChangesAction = batchWithoutChangesAction;
            }

            #endregion

            #region Public Properties

            /// <summary>
            /// Only Dispose reads these flags. The outer class sets them while the batch is open.
            /// </summary>
            public bool ActionsChanged { private get; set; }
            public bool ActionStatesChanged { private get; set; }

            #endregion

            #region Public Methods & Operators

            /// <summary>
            /// When both flags are set, the collection callback runs first and the state callback
            /// second, giving one Reset and two relayouts. The no-changes callback runs only when
            /// neither flag is set.
            /// </summary>
            public void Dispose()
            {
                if (!ActionsChanged && !ActionStatesChanged)
                {
                    _batchWithoutChangesAction?.Invoke();
                }

                if (ActionsChanged)
                {
                    _actionChangesAction?.Invoke();
                }

                if (ActionStatesChanged)
                {
                    _actionStateChangesAction();
                }
            }

            #endregion
        }

        /// <summary>
        /// The container itself always reports itself as visible.
        /// </summary>
        public bool Visibility => true;

        public ILayouter Layouter => _layouter;

        #endregion

        #region Explicit Interface Methods

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Enumerates the live list, so an Add or Clear during enumeration makes the List&lt;T&gt;
        /// enumerator throw on its next move.
        /// </summary>
        public IEnumerator<DocumentActionViewModel> GetEnumerator()
        {
            return _actionList.GetEnumerator();
        }

        #endregion
    }
}
