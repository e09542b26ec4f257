using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Framework.Common.Events;

namespace DorvaLin.Core.Framework.Scripting.Evaluators.Listeners
{
    /// <summary>
    /// Represents a way to listen to changes in multiple <see cref="IScriptChangeListener"/>s at once.
    /// </summary>
    public class CombiningScriptChangeListener : IScriptChangeListener, IDisposable
    {
        private readonly IReadOnlyCollection<IScriptChangeListener> _listeners;
        private readonly EventCoordinator _changedEventCoordinator;

        public event EventHandler Changed
        {
            add => _changedEventCoordinator.Add(value);
            remove => _changedEventCoordinator.Remove(value);
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="CombiningScriptChangeListener"/> class using the given
        /// listeners.
        /// </summary>
        /// <param name="listeners">The other listeners.</param>
        public CombiningScriptChangeListener(params IScriptChangeListener[] listeners)
            : this(listeners.AsEnumerable())
        {
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="CombiningScriptChangeListener"/> class using the given
        /// listeners.
        /// </summary>
        /// <param name="listeners">The other listeners.</param>
        public CombiningScriptChangeListener(IEnumerable<IScriptChangeListener> listeners)
        {
            // Copying once makes registration and unregistration walk the same watchers, even if
            // the caller's sequence is lazy or changes later.
            _listeners = new List<IScriptChangeListener>(listeners);
            // The coordinator attaches and detaches the watchers through these two callbacks.
            _changedEventCoordinator = new EventCoordinator(this, RegisterChangeEvents, UnregisterChangeEvents);
        }

        private void RegisterChangeEvents()
        {
            // A watcher listed twice is subscribed twice, so one change raises Changed twice.
            foreach (var listener in _listeners)
            {
                listener.Changed += OnListenerChanged;
            }
        }

        private void UnregisterChangeEvents()
        {
            foreach (var listener in _listeners)
            {
                listener.Changed -= OnListenerChanged;
            }
        }

        private void OnListenerChanged(object sender, EventArgs eventArgs)
        {
            // Only the event args are forwarded; the watcher that sent them is not.
            _changedEventCoordinator.Invoke(eventArgs);
        }

        /// <summary>
        /// Detaches this instance's handler from every watcher.
        /// </summary>
        public void Dispose() => UnregisterChangeEvents();
    }
}
