/*
 * Routes field value changes to one static callback shared by all instances, either at once, held
 * back per field, or collected in nested batches. A field in single-value mode keeps only its
 * latest change and passes it on when the mode is left. Otherwise a change goes straight to the
 * callback unless a batch is open, in which case it joins the innermost batch. When the outermost
 * batch ends, every collected change is re-sent tagged with the names of all fields in that batch.
 * StartBatch and EndBatch are meant to be called in pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data
{
    public class ValueChangeNotifier
    {
        private static Action<CoreField, ValueChangedEventArgs> _valueChangeAction;

        internal static void SetValueChangeAction(Action<CoreField, ValueChangedEventArgs> valueChangeAction)
        {
            _valueChangeAction = valueChangeAction;
        }

        /// <summary>
        /// Keys are the fields currently in single-value mode; each value is the latest change
        /// seen, or null if none has arrived yet.
        /// </summary>
        private readonly IDictionary<FieldName, ValueChangedEventArgs> _singleValueEvents
            = new Dictionary<FieldName, ValueChangedEventArgs>();

        internal void OnValueChanged(CoreField coreField, ValueChangedEventArgs eventArgs)
        {
            if (IsInSingleValueChangeMode(coreField))
            {
                HandleSingleValueChange(coreField, eventArgs);
            }
            else
            {
                ScheduleValueChange(coreField, eventArgs);
            }
        }

        private void ScheduleValueChange(CoreField coreField, ValueChangedEventArgs eventArgs)
        {
            if (IsBatchingInProgress())
            {
                HandleBatchedValueChange(coreField, eventArgs);
            }
            else
            {
                InvokeValueChange(coreField, eventArgs);
            }
        }

        private void InvokeValueChange(CoreField coreField, ValueChangedEventArgs eventArgs)
        {
            _valueChangeAction?.Invoke(coreField, eventArgs);
        }

        internal void EnterSingleValueChange(CoreField coreField)
        {
            // Entering again for a field already in the mode discards the change recorded so far.
            _singleValueEvents[coreField.FieldName] = null;
        }

        internal void LeaveSingleValueChange(CoreField coreField)
        {
            ValueChangedEventArgs eventArgs;
            if (_singleValueEvents.TryGetValue(coreField.FieldName, out eventArgs))
            {
                _singleValueEvents.Remove(coreField.FieldName);

                // Only the last change seen while in single-change mode is kept; nothing is
                // delivered if none occurred.
                if (eventArgs != null)
                {
                    // Goes through batching like any normal change, so it can still be held back
                    // in an open batch.
                    ScheduleValueChange(coreField, eventArgs);
                }
            }
        }

        private bool IsInSingleValueChangeMode(ICoreField coreField)
        {
            return _singleValueEvents.ContainsKey(coreField.FieldName);
        }

        private void HandleSingleValueChange(ICoreField coreField, ValueChangedEventArgs eventArgs)
        {
            _singleValueEvents[coreField.FieldName] = eventArgs;
        }

        public void StartBatch()
        {
            _batches.Push(new ValueChangeBatch());
        }

        internal bool IsBatchingInProgress()
        {
            return _batches.Count > 0;
        }
        
        /// <summary>
        /// Nested batches: the top of the stack is the innermost open batch and receives new
        /// changes.
        /// </summary>
        private readonly Stack<ValueChangeBatch> _batches = new Stack<ValueChangeBatch>();

        private class ValueChangeBatch
        {
            public readonly List<KeyValuePair<CoreField, ValueChangedEventArgs>> Changes
                = new List<KeyValuePair<CoreField, ValueChangedEventArgs>>();

            public void AddValueChange(CoreField coreField, ValueChangedEventArgs eventArgs)
            {
                foreach (var change in Changes)
                {
                    // Matches by object reference and keeps the first change recorded for a field;
                    // later changes to that field in the same batch are dropped.
                    if (ReferenceEquals(change.Key, coreField))
                    {
                        return;
                    }
                }

                Changes.Add(new KeyValuePair<CoreField, ValueChangedEventArgs>(coreField, eventArgs));
            }

            /// <summary>
            /// Changes the outer batch already holds take precedence. For example, outer [A] merged
            /// with finished inner [B, A] gives outer [A, B], with A keeping its original event.
            /// </summary>
            public void MergeBatch(ValueChangeBatch finishedBatch)
            {
                foreach (var change in finishedBatch.Changes)
                {
                    AddValueChange(change.Key, change.Value);
                }
            }
        }

        private void HandleBatchedValueChange(CoreField coreField, ValueChangedEventArgs eventArgs)
        {
            _batches.Peek().AddValueChange(coreField, eventArgs);
        }

        public void EndBatch()
        {
            // A call made while no batch is open does nothing.
            if (_batches.Count == 0)
            {
                return;
            }

            var batch = _batches.Pop();

            // An empty batch is discarded without calling the callback.
            if (!batch.Changes.Any())
            {
                return;
            }

            if (_batches.Count == 0)
            {
                CommitBatch(batch);
            }
            else
            {
                _batches.Peek().MergeBatch(batch);
            }
        }

        private void CommitBatch(ValueChangeBatch batch)
        {
            // Every delivered event carries the full list of batched field names; for example,
            // changes to A and B produce two calls, each with keys [A, B].
            var batchedKeys = batch.Changes.Select(change => change.Key.FieldName).ToArray();
            foreach (var change in batch.Changes)
            {
                var processedEventArgs = ValueChangedEventArgs.CreateBatched(change.Value.CoreDataObject, change.Value, batchedKeys);
                InvokeValueChange(change.Key, processedEventArgs);
            }
        }
    }
}
