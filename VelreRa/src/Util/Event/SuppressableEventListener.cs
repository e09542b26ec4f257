using System;
using System.Reflection;
using System.Threading.Tasks;

namespace VelreRa.Util.Event
{
/**
 * An event listener that can be temporarily disabled
 */
public class SuppressableEventListener<TSource, TSender, TEventArgs> : IDisposable
    where TEventArgs : EventArgs
{
    private object _eventObject;
    private EventInfo _eventInfo;
    private Delegate _eventHandlerDelegate;
    private Action<TSender, TEventArgs> _externalEventHandler;
    private bool _suppressed;

    /// <summary>
    /// Constructs a suppressable event listener
    /// </summary>
    /// <param name="eventObject">The object to listen to</param>
    /// <param name="eventName">The name of the event in the source object</param>
    /// <param name="eventHandler">The event handler</param>
    public SuppressableEventListener(TSource eventObject, string eventName,
        Action<TSender, TEventArgs> eventHandler)
    {
        _eventObject = eventObject;
        _externalEventHandler = eventHandler;

        // Only events declared directly on TSource are found; an inherited event or a wrong name
        // yields null here, and the next lines then throw.
        _eventInfo = typeof(TSource).GetTypeInfo().GetDeclaredEvent(eventName);
        // Binds the private OnEventRaised to this instance, so the event's delegate type must
        // match the (TSender, TEventArgs) signature or CreateDelegate throws.
        var eventHandlerMethod = GetType().GetTypeInfo().GetDeclaredMethod("OnEventRaised");
        _eventHandlerDelegate = eventHandlerMethod.CreateDelegate(_eventInfo.EventHandlerType, this);
        _eventInfo.AddEventHandler(_eventObject, _eventHandlerDelegate);
    }

    /// <summary>
    /// The handler for the event
    /// </summary>
    /// <param name="sender">Sender</param>
    /// <param name="eventArgs">Event arguments</param>
    private void OnEventRaised(TSender sender, TEventArgs eventArgs)
    {
        // Call the event handler when not suppressed
        if (!_suppressed)
            _externalEventHandler.Invoke(sender, eventArgs);
    }

    /// <summary>
    /// Executes an action where the event is suppressed
    /// </summary>
    /// <param name="action">The action</param>
    public void ExecuteSuppressed(Action action)
    {
        // The flag is a plain bool, not a counter: nested or overlapping suppressed calls clear it
        // when the first one finishes.
        _suppressed = true;
        try
        {
            action();
        } finally
        {
            _suppressed = false;
        }
    }

    /// <summary>
    /// Executes an action where the event is suppressed
    /// </summary>
    /// <param name="func">The action</param>
    public async Task ExecuteSuppressedAsync(Func<Task> func)
    {
        // Stays set for the whole await, so events raised by unrelated code during that time are
        // also dropped.
        _suppressed = true;
        try
        {
            await func();
        }
        finally
        {
            // Cleared even when func throws, so a failure never leaves the listener muted.
            _suppressed = false;
        }
    }

    /// <summary>
    /// Implements IDisposable
    /// </summary>
    public void Dispose()
    {
        // Dispose may run twice; the second call finds the event info null and does nothing.
        _eventInfo?.RemoveEventHandler(_eventObject, _eventHandlerDelegate);

        _eventObject = null;
        _eventHandlerDelegate = null;
        _eventInfo = null;
        _externalEventHandler = null;
    }
}
}
