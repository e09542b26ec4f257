/*
 * Handlers added here go to an EventCoordinator, which calls Register for the first one and
 * Unregister after the last is removed, so the source references this forwarder only while someone
 * listens; when the source fires, OnSourceEvent passes the event on to a snapshot of the handlers.
 */
using System;
using System.Reflection;

namespace DorvaLin.Core.Framework.Common.Events
{
    /// <summary>
    /// Re-raises a source's EventHandler event, found by name, with another sender. The source's
    /// event is subscribed only while the forwarder has subscribers of its own.
    /// </summary>
    public class EventForwarder
    {
        private readonly object _source;
        private readonly EventInfo _sourceEvent;
        private readonly EventCoordinator _eventCoordinator;
        private readonly EventHandler _sourceHandler;

        public EventForwarder(object sender, object source, string eventName)
        {
            _source = source;
            // Null when the source is null or has no public instance event of that name; Register
            // and Unregister then do nothing, so handlers are kept but never called.
            _sourceEvent = source?.GetType().GetEvent(eventName, BindingFlags.Instance | BindingFlags.Public);
            // One delegate instance is kept so RemoveEventHandler receives the same delegate
            // AddEventHandler attached.
            _sourceHandler = OnSourceEvent;
            _eventCoordinator = new EventCoordinator(sender, Register, Unregister);
        }

        public void Add(EventHandler handler)
        {
            _eventCoordinator.Add(handler);
        }

        public void Remove(EventHandler handler)
        {
            _eventCoordinator.Remove(handler);
        }

        private void Register()
        {
            _sourceEvent?.AddEventHandler(_source, _sourceHandler);
        }

        private void Unregister()
        {
            _sourceEvent?.RemoveEventHandler(_source, _sourceHandler);
        }

        private void OnSourceEvent(object sender, EventArgs eventArgs)
        {
            _eventCoordinator.Invoke(eventArgs);
        }
    }
}
