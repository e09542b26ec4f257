/*
 * Keeps an ordered list of async handlers and awaits them one after another when the event is
 * raised. Each handler is wrapped with its own token, which callers keep from Register to remove
 * that handler later.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace VelreRa.Util.Event
{
    public class AsyncEvent<TEventArgs> where TEventArgs : EventArgs
    {
        private List<AsyncEventHandler<TEventArgs>> _eventHandlerList;

        /// <summary>
        /// Subscribe new event handler.
        /// 
        /// Warning: This method is not thread safe
        /// </summary>
        /// <param name="eventHandler">Event handler</param>
        /// <returns></returns>
        public AsyncEventToken Register(Func<TEventArgs, Task> eventHandler)
        {
            if (_eventHandlerList == null)
            {
                _eventHandlerList = new List<AsyncEventHandler<TEventArgs>>();
            }

            var asyncEventHandler = new AsyncEventHandler<TEventArgs>(eventHandler);
            _eventHandlerList.Add(asyncEventHandler);

            return asyncEventHandler.Token;
        }

        /// <summary>
        /// Unsubscribe event handler / event handler collection.
        /// </summary>
        /// <param name="eventToken">Token</param>
        public void Unregister(AsyncEventToken eventToken)
        {
            // Tokens compare by reference, so only the entry made for this token is removed. An
            // unknown token, or an event with no handlers, changes nothing.
            _eventHandlerList?.RemoveAll(handler => handler.Token == eventToken);
        }

        public async Task Invoke(TEventArgs eventArgs)
        {
            if (_eventHandlerList != null)
            {
                // Iterates a snapshot, so handlers added or removed during the call take effect on
                // the next Invoke. An exception from one handler ends the loop before the
                // remaining handlers run.
                foreach (var eventHandler in _eventHandlerList.ToArray())
                {
                    await eventHandler.Invoke(eventArgs);
                }
            }
        }
    }
}
