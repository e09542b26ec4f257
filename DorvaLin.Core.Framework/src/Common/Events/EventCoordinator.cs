using System;
using System.Collections.Generic;

namespace DorvaLin.Core.Framework.Common.Events
{
    /// <summary>
    /// Keeps the subscribers of an event and ties a registration to their presence: register runs
    /// when the first subscriber comes, unregister when the last one goes.
    /// </summary>
    public class EventCoordinator<TDelegate> where TDelegate : class
    {
        private readonly Action _register;
        private readonly Action _unregister;
        private readonly Action<TDelegate> _raise;
        private readonly List<TDelegate> _handlers = new List<TDelegate>();
        private readonly object _lock = new object();

        public EventCoordinator(Action register, Action unregister, Action<TDelegate> raise)
        {
            _register = register;
            _unregister = unregister;
            _raise = raise;
        }

        public void Add(TDelegate handler)
        {
            if (handler == null)
            {
                return;
            }

            bool isFirst;
            lock (_lock)
            {
                _handlers.Add(handler);
                isFirst = _handlers.Count == 1;
            }

            if (isFirst)
            {
                _register?.Invoke();
            }
        }

        public void Remove(TDelegate handler)
        {
            if (handler == null)
            {
                return;
            }

            bool wasLast;
            lock (_lock)
            {
                if (!_handlers.Remove(handler))
                {
                    return;
                }

                wasLast = _handlers.Count == 0;
            }

            if (wasLast)
            {
                _unregister?.Invoke();
            }
        }

        /// <summary>
        /// Raises the event for a snapshot of the subscribers, so handlers may unsubscribe while it
        /// runs.
        /// </summary>
        public void Invoke()
        {
            Invoke(_raise);
        }

        internal void Invoke(Action<TDelegate> raise)
        {
            TDelegate[] handlers;
            lock (_lock)
            {
                handlers = _handlers.ToArray();
            }

            foreach (var handler in handlers)
            {
                raise(handler);
            }
        }
    }

    /// <summary>
    /// An EventCoordinator for plain EventHandler events, raised with the given sender.
    /// </summary>
    public class EventCoordinator
    {
        private readonly object _sender;
        private readonly EventCoordinator<EventHandler> _coordinator;

        public EventCoordinator(object sender, Action register, Action unregister)
        {
            _sender = sender;
            _coordinator = new EventCoordinator<EventHandler>(register, unregister, null);
        }

        public void Add(EventHandler handler)
        {
            _coordinator.Add(handler);
        }

        public void Remove(EventHandler handler)
        {
            _coordinator.Remove(handler);
        }

        public void Invoke(EventArgs eventArgs)
        {
            _coordinator.Invoke(handler => handler(_sender, eventArgs));
        }
    }
}
