/*
 * Keeps a tab's frame history as a stack guarded by a reader-writer lock that allows recursion,
 * and raises property-changed notifications after the lock is released. Enumeration runs from the
 * top frame down. Push and Pop notify both the navigation flags and TopFrame, while Replace
 * notifies only the flags.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using VelreRa.Extensions;
using DorvaLin.Core.Framework.Common.Binding;

namespace DorvaLin.Core.Framework.Layout.History
{
    public class HistoryStack : BaseViewModel, IManipulableHistoryStack
    {
        public int Size => _lock.EvaluateRead(() => _stack.Count);

        /// <summary>
        /// Both flags are true from two frames up; with a single frame there is nothing to go back
        /// to.
        /// </summary>
        public bool CanNavigateBack => Size > 1;
        public bool CanNavigateToHome => Size > 1;

        public IFrame TopFrame => Peek();

        private readonly Stack<IFrame> _stack = new Stack<IFrame>();
        private readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        public void ApplyOnFrames(Action<IFrame> action) => _lock.ExecuteRead(() =>
        {
            foreach (var frame in _stack)
            {
                action(frame);
            }
        });

        /// <summary>
        /// The enumerator sets its out flag to stop early; frames below that point are not visited.
        /// </summary>
        public void ApplyOnFrames(HistoryStackEnumerationDelegate enumerator) => _lock.ExecuteRead(() =>
        {
            foreach (var frame in _stack)
            {
                enumerator(frame, out var iterationCancelled);
                if (iterationCancelled)
                    break;
            }
        });

        public void Push(IFrame frame)
        {
            // A null frame is ignored and raises no notifications, so Push never adds null.
            if (frame == null)
                return;

            _lock.ExecuteWrite(() => _stack.Push(frame));
            NotifyBackstackChanged();
            NotifyTopFrameChanged();
        }

        public IFrame Pop()
        {
            // An empty stack yields null and raises no notifications.
            var result = _lock.EvaluateWrite(() => _stack.Count == 0 ? null : _stack.Pop());
            if (result == null)
                return null;

            NotifyBackstackChanged();
            NotifyTopFrameChanged();
            return result;
        }

        private IFrame Peek() => _lock.EvaluateRead(() => _stack.Count <= 0 ? null : _stack.Peek());

        public void Replace(IEnumerable<IFrame> frames)
        {
            _lock.ExecuteWrite(() =>
            {
                _stack.Clear();
                foreach (var frame in frames)
                {
                    // Pushing in sequence order makes the last item the top, so A, B, C gives C as
                    // TopFrame.
                    _stack.Push(frame);
                }
            });
            NotifyBackstackChanged();
        }

        private void NotifyBackstackChanged()
        {
            OnPropertyChanged(nameof(CanNavigateBack));
            OnPropertyChanged(nameof(CanNavigateToHome));
        }

        private void NotifyTopFrameChanged()
        {
            OnPropertyChanged(nameof(TopFrame));
        }

        public override void OnUnload()
        {
            _lock.ExecuteWrite(() =>
            {
                // Pops and unloads each frame from the top down while holding the write lock,
                // leaving the stack empty; no change notifications are raised.
                while (_stack.Count > 0)
                {
                    var frame = _stack.Pop();
                    frame.OnUnload();
                }
            });
        }
    }
}
