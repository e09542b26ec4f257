/*
 * Keeps one multicast handler per form event kind and runs them asynchronously. Register sorts a
 * handler into its slot by its closed generic type. ExecuteAsync picks the slot from the event's
 * runtime type and awaits every handler in it one after another.
 */
using System;
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Form.Events
{
    internal class FormEventCollection
    {
        /// <summary>
        /// One combined delegate per event kind, null until the first handler of that kind is
        /// registered.
        /// </summary>
        private FormEventHandler<FormLoadingEvent> _loading;
        private FormEventHandler<FormLoadedEvent> _loaded;
        private FormEventHandler<FormDismissingEvent> _dismissing;
        private FormEventHandler<FormDismissedEvent> _dismissed;

        public void Register<TFormEvent>(FormEventHandler<TFormEvent> eventHandler) where TFormEvent : FormEvent
        {
            // Matching is on the handler's runtime type, so a handler for any other FormEvent
            // subtype matches no case and is silently dropped.
            switch (eventHandler)
            {
                case FormEventHandler<FormLoadingEvent> formLoadingEvent:
                    _loading += formLoadingEvent;
                    break;
                case FormEventHandler<FormLoadedEvent> formLoadedEvent:
                    _loaded += formLoadedEvent;
                    break;
                case FormEventHandler<FormDismissingEvent> formDismissingEvent:
                    _dismissing += formDismissingEvent;
                    break;
                case FormEventHandler<FormDismissedEvent> formDismissedEvent:
                    _dismissed += formDismissedEvent;
                    break;
            }
        }

        private static async Task InvokeAllAsync<TFormEvent>(FormEventHandler<TFormEvent> handlers, TFormEvent formEvent) where TFormEvent : FormEvent
        {
            // Awaiting inside the loop means each handler starts only after the previous one's
            // task has finished. An exception from one handler skips the rest.
            foreach (FormEventHandler<TFormEvent> handler in handlers.GetInvocationList())
                await handler(formEvent);
        }

        /// <summary>
        /// With several handlers, each handler is invoked and its task awaited in turn, in
        /// registration order.
        /// </summary>
        public async Task ExecuteAsync<TFormEvent>(TFormEvent formEvent) where TFormEvent : FormEvent
        {
            // An event of any other type falls through and runs no handler. The null checks keep
            // GetInvocationList from being called on an empty slot.
            switch (formEvent)
            {
                case FormLoadingEvent loadEvent:
                    if (_loading != null) await InvokeAllAsync(_loading, loadEvent);
                    break;
                                        
                case FormLoadedEvent loadEvent:
                    if (_loaded != null) await InvokeAllAsync(_loaded, loadEvent);
                    break;

                case FormDismissingEvent loadEvent:
                    if (_dismissing != null) await InvokeAllAsync(_dismissing, loadEvent);
                    break;

                case FormDismissedEvent loadEvent:
                    if (_dismissed != null) await InvokeAllAsync(_dismissed, loadEvent);
                    break;
            }
        }
    }
}
