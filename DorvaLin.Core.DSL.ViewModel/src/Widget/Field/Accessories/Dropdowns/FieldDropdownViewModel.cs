/*
 * Shows a suggestion list for a field's value editor while the user edits it. Attach subscribes to
 * the editor's editing events. Starting an edit or changing its text records the current text and
 * schedules a fetch through a delayed executor, created once and set to the update delay. The
 * fetch calls the subclass's GetItemsAsync and publishes the result on the main thread; the list's
 * contents decide Visible. Selecting an item runs the subclass hook and clears the list, and
 * Detach (run by OnUnload and at the start of Attach) unsubscribes and clears the state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Util;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Controls.List;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using Exception = System.Exception;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.Accessories.Dropdowns
{
    public abstract class FieldDropdownViewModel : BaseViewModel, IFieldDropdownViewModel
    {
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly IDelayedExecutorFactory _delayedExecutorFactory;
        private ValueEditors.IFieldValueEditor _fieldValueEditor;
        private IProgressTracker _progressTracker;
        private IDelayedExecutor _delayedExecutor;
        private string _currentEditorValue;
        private ICoreField _coreField;
        /// <summary>
        /// Starts as an empty array rather than null, so Items.Any() and bindings never see null.
        /// </summary>
        private IReadOnlyList<ICrossListItem> _items = Array.Empty<ICrossListItem>();
        private bool _visible;

        protected FieldDropdownViewModel(
            IMainThreadDispatcher mainThreadDispatcher,
            IDelayedExecutorFactory delayedExecutorFactory)
        {
            _mainThreadDispatcher = mainThreadDispatcher;
            _delayedExecutorFactory = delayedExecutorFactory;
        }

        /// <summary>
        /// Attachment is keyed on the editor, and each async path checks it because Detach can run
        /// while a fetch is pending.
        /// </summary>
        private bool Attached => _fieldValueEditor != null;

        protected ICoreDataObject CoreDataObject { get; private set; }

        public bool Visible
        {
            get => _visible;
            private set
            {
                if (value == _visible)
                {
                    return;
                }

                _visible = value;
                OnPropertyChanged(nameof(Visible));
            }
        }

        public IReadOnlyList<ICrossListItem> Items
        {
            get => _items;
            private set
            {
                // Lists are compared by reference, so resetting an already empty list (the same
                // cached Array.Empty instance) raises nothing, while any new list raises a change
                // even with equal contents.
                if (Equals(value, _items))
                {
                    return;
                }

                _items = value;
                OnPropertyChanged(nameof(Items));
                // Kept in step with Items: an empty list hides the dropdown.
                Visible = _items.Any();
            }
        }

        /// <summary>
        /// Each read of this property builds a new command instance.
        /// </summary>
        public IAsyncCommand<ICrossListItem> ItemSelectedCommand =>
            new AsyncCommand<ICrossListItem>(ItemSelectedAsync);

        protected TimeSpan UpdateDelay { get; } = TimeSpan.FromMilliseconds(300);

        void IFieldDropdownViewModel.Attach(
            ICoreDataObject coreDataObject,
            ICoreField coreField,
            ValueEditors.IFieldValueEditor fieldValueEditor,
            IProgressTracker progressTracker) =>
            Attach(coreDataObject, coreField, fieldValueEditor, progressTracker);

        public void Attach(
            ICoreDataObject coreDataObject,
            ICoreField coreField,
            ValueEditors.IFieldValueEditor fieldValueEditor,
            IProgressTracker progressTracker)
        {
            // Detaching first keeps handlers from staying on a previously attached editor.
            Detach();

            _fieldValueEditor = fieldValueEditor;
            _progressTracker = progressTracker;

            CoreDataObject = coreDataObject;
            _coreField = coreField;

            _fieldValueEditor.EditingStarted += OnEditingStarted;
            _fieldValueEditor.EditingFinished += OnEditingFinished;
            _fieldValueEditor.EditingValueChanged += OnEditingValueChanged;
        }

        void IFieldDropdownViewModel.Detach() => Detach();

        public void Detach()
        {
            if (_fieldValueEditor == null)
            {
                return;
            }

            _fieldValueEditor.EditingStarted -= OnEditingStarted;
            _fieldValueEditor.EditingFinished -= OnEditingFinished;
            _fieldValueEditor.EditingValueChanged -= OnEditingValueChanged;
            _fieldValueEditor = null;
            _progressTracker = null;

            ResetItems();

            CoreDataObject = null;
            _coreField = null;
        }

        private void ResetItems() => Items = Array.Empty<ICrossListItem>();

        private void OnEditingStarted(object sender, EventArgs eventArgs)
        {
            ResetItems();
            // Captures the starting text so suggestions are fetched when editing begins, before
            // any typing.
            _currentEditorValue = _fieldValueEditor.ToInputValue();
            UpdateItems();
        }

        private void OnEditingFinished(object sender, EventArgs eventArgs)
        {
            // The executor is null if no fetch was ever scheduled.
            _delayedExecutor?.Cancel();
            ResetItems();
        }

        private void OnEditingValueChanged(ValueEditors.IFieldValueEditor sender, string oldValue, string newValue)
        {
            _currentEditorValue = newValue;
            UpdateItems();
        }

        private void UpdateItems()
        {
            // Created lazily on first use and reused across later edits and attachments.
            if (_delayedExecutor == null)
            {
                _delayedExecutor = _delayedExecutorFactory.CreateDelayedExecutor(
                    UpdateItemsAsync,
                    (int)UpdateDelay.TotalMilliseconds);
            }

            _delayedExecutor.ExecuteDelayed();
        }

        private async Task UpdateItemsAsync(CancellationToken cancellationToken)
        {
            if (!Attached)
            {
                return;
            }

            // Snapshot taken because _currentEditorValue can change while the fetch is awaited.
            var editorValue = _currentEditorValue;

            try
            {
                var fetching = GetItemsAsync(editorValue, cancellationToken);
                // A task that already ran to completion, such as a cached result, skips Start and
                // Finish, so progress is shown only for real waits.
                var trackProgress = fetching.Status != TaskStatus.RanToCompletion;
                if (trackProgress)
                {
                    _progressTracker?.Start();
                }

                try
                {
                    var fetchedItems = await fetching;

                    // Copied into a new list, so Items gets a fresh reference and the change
                    // notification always fires.
                    var items = new List<ICrossListItem>(fetchedItems);

                    _mainThreadDispatcher.Invoke(() =>
                    {
                        // Checked again on the main thread because Detach or cancellation may have
                        // happened during the await.
                        if (!Attached || cancellationToken.IsCancellationRequested)
                        {
                            return;
                        }

                        Items = items;
                    });
                }
                finally
                {
                    if (trackProgress)
                    {
                        _progressTracker?.Finish();
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception)
            {
                // A failed fetch clears the list; a cancelled one leaves the current items as they
                // are.
                ResetItems();
            }
        }

        private async Task ItemSelectedAsync(ICrossListItem item)
        {
            if (item == null || !Attached)
            {
                return;
            }

            _progressTracker.Start();
            try
            {
                await OnItemSelectedAsync(item);
            }
            finally
            {
                _progressTracker.Finish();
            }

            // Runs only if OnItemSelectedAsync completes; an exception skips the reset and reaches
            // the command.
            ResetItems();
        }

        /// <summary>
        /// Subclasses return the suggestions for the given editor text and may stop early when the
        /// token is cancelled.
        /// </summary>
        protected abstract Task<IEnumerable<ICrossListItem>> GetItemsAsync(
            string editorValue,
            CancellationToken cancellationToken = default);

        protected virtual Task OnItemSelectedAsync(ICrossListItem item) => Task.CompletedTask;

        /// <summary>
        /// Requires an attached editor. While editing, the value goes through the editor's
        /// validation; otherwise it is written straight to the field.
        /// </summary>
        protected void SetValue(string value)
        {
            if (_fieldValueEditor.IsEditing)
            {
                _fieldValueEditor.ValidateAndSet(value);
            }
            else
            {
                _coreField.SetValue(value);
            }
        }

        public override void OnUnload()
        {
            Detach();
        }
    }
}
