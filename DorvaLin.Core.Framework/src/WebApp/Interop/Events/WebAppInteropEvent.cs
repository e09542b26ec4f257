/*
 * Implements events the web page subscribes to by registering callbacks. A factory creates events
 * that take zero, one or two typed arguments. Each event keeps a lazily created list of
 * registrations, and Trigger invokes every registered callback with its arguments in registration
 * order. FirstRegistered fires when the list goes from empty to one entry, and LastUnregistered
 * fires when a removal leaves it empty. A registration removes itself by raising its Unregistered
 * event; Unload unregisters all of them, and each registration serializes as a reference that
 * carries its id and the owning interop object's id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using DorvaLin.Core.Framework.WebApp.Interop.Callbacks;

namespace DorvaLin.Core.Framework.WebApp.Interop.Events
{
    /// <summary>
    /// Represents a common interop event.
    /// </summary>
    public abstract class WebAppInteropEvent
    {
        /// <summary>
        /// Protected, so instances are created only through derived types, such as those made by
        /// the nested factory.
        /// </summary>
        protected WebAppInteropEvent()
        {
        }

        #region Nested classes

        /// <summary>
        /// Each Create call returns a new event with no registrations; the type is internal and
        /// reached through IWebAppInteropEventFactory.
        /// </summary>
        internal class WebAppInteropEventFactory : IWebAppInteropEventFactory
        {
            public IWebAppInteropEvent Create()
            {
                return new WebAppInteropVoidEvent();
            }

            public IWebAppInteropEvent<TArgument> Create<TArgument>()
            {
                return new WebAppInteropArgumentEvent<TArgument>();
            }

            public IWebAppInteropEvent<TArgument1, TArgument2> Create<TArgument1, TArgument2>()
            {
                return new WebAppInteropArgumentEvent<TArgument1, TArgument2>();
            }
        }

        /// <summary>
        /// Shared registration bookkeeping; TRegistration fixes which Trigger overload the derived
        /// event can call on each registration.
        /// </summary>
        private abstract class WebAppInteropEventBase<TRegistration> : WebAppInteropEvent, IWebAppInteropEventBase
            where TRegistration : WebAppInteropEventRegistrationBase, IWebAppInteropEventRegistration
        {
            /// <summary>
            /// Stays null until the first registration, so an event nobody subscribes to holds no
            /// list.
            /// </summary>
            private List<TRegistration> _registrations;

            #region Properties

            /// <summary>
            /// Yields an empty sequence while the list is null, so the Trigger loops need no null
            /// check.
            /// </summary>
            protected IEnumerable<TRegistration> Registrations => _registrations ?? Enumerable.Empty<TRegistration>();

            #endregion

            #region Methods

            protected abstract TRegistration CreateRegistration(WebAppInteropCallback callback);

            public IWebAppInteropEventRegistration RegisterCallback(WebAppInteropCallback callback)
            {
                if (_registrations == null)
                {
                    _registrations = new List<TRegistration>();
                }

                var registration = CreateRegistration(callback);
                // Subscribing here lets the registration remove itself later through Unregister
                // without holding a reference to this event.
                registration.Unregistered += OnRegistrationUnregistered;
                _registrations.Add(registration);
                // Count is 1 only right after the list goes from empty to one entry, so after
                // every registration has been removed, adding a new one fires FirstRegistered
                // again.
                if (_registrations.Count == 1)
                {
                    FirstRegistered?.Invoke(this, EventArgs.Empty);
                }

                return registration;
            }

            private void OnRegistrationUnregistered(WebAppInteropEventRegistrationBase eventRegistration)
            {
                // Detaching first makes a second Unregister on the same registration a no-op,
                // because Unregistered then has no handler.
                eventRegistration.Unregistered -= OnRegistrationUnregistered;

                // Removal compares references, so only this exact registration object is removed.
                _registrations?.RemoveAll(registration => registration == eventRegistration);
                // ReSharper disable once ConstantConditionalAccessQualifier
                if (_registrations != null && !_registrations.Any())
                {
                    // Fires on the removal that empties the list; during Unload that is the last
                    // registration processed.
                    LastUnregistered?.Invoke(this, EventArgs.Empty);
                }
            }

            private void UnregisterAll()
            {
                if (_registrations == null || !_registrations.Any())
                {
                    return;
                }

                // Iterates over a copy because each Unregister call removes its entry from
                // _registrations, and changing a list while enumerating it throws.
                var allRegistrations = new List<TRegistration>(_registrations);
                foreach (var registration in allRegistrations)
                {
                    registration.Unregister();
                }

                // Leaves the list allocated but empty, so a later RegisterCallback reuses it and
                // raises FirstRegistered again.
                _registrations.Clear();
            }

            #endregion

            #region IWebAppInteropEventBase members

            public event EventHandler FirstRegistered;

            public event EventHandler LastUnregistered;

            public void Unload()
            {
                // On an event with no registrations this returns at once and raises nothing.
                UnregisterAll();
            }

            #endregion
        }

        private class WebAppInteropVoidEvent : WebAppInteropEventBase<WebAppInteropEventRegistration>, IWebAppInteropEvent
        {
            #region Methods

            protected override WebAppInteropEventRegistration CreateRegistration(WebAppInteropCallback callback)
            {
                return new WebAppInteropEventRegistration(callback);
            }

            #endregion

            #region IWebAppInteropEvent members

            public void Trigger()
            {
                // With no registrations this loop does nothing.
                foreach (var registration in Registrations)
                {
                    registration.Trigger();
                }
            }

            #endregion
        }

        private class WebAppInteropArgumentEvent<TArgument> : WebAppInteropEventBase<WebAppInteropEventRegistration<TArgument>>, IWebAppInteropEvent<TArgument>
        {
            #region Methods

            protected override WebAppInteropEventRegistration<TArgument> CreateRegistration(WebAppInteropCallback callback)
            {
                return new WebAppInteropEventRegistration<TArgument>(callback);
            }

            #endregion

            #region IWebAppInteropEvent<TArgument> members

            public void Trigger(TArgument argument)
            {
                foreach (var registration in Registrations)
                {
                    registration.Trigger(argument);
                }
            }

            #endregion
        }

        private class WebAppInteropArgumentEvent<TArgument1, TArgument2> : WebAppInteropEventBase<WebAppInteropEventRegistration<TArgument1, TArgument2>>, IWebAppInteropEvent<TArgument1, TArgument2>
        {
            #region Methods

            protected override WebAppInteropEventRegistration<TArgument1, TArgument2> CreateRegistration(WebAppInteropCallback callback)
            {
                return new WebAppInteropEventRegistration<TArgument1, TArgument2>(callback);
            }

            #endregion

            #region IWebAppInteropEvent<TArgument1, TArgument2> members

            public void Trigger(TArgument1 argument1, TArgument2 argument2)
            {
                foreach (var registration in Registrations)
                {
                    registration.Trigger(argument1, argument2);
                }
            }

            #endregion
        }

        /// <summary>
        /// Passes the registration itself so the owning event knows which entry to remove.
        /// </summary>
        private delegate void WebAppInteropEventRegistrationDelegate(WebAppInteropEventRegistrationBase eventRegistration);

        /// <summary>
        /// Pairs a page callback with an interop id; nothing in this file assigns Id, which is
        /// written through the explicit interface member.
        /// </summary>
        private abstract class WebAppInteropEventRegistrationBase : IWebAppInteropEventRegistration, IWebAppInteropSerializableObjectMember
        {
            private readonly WebAppInteropCallback _callback;

            #region Construction

            protected WebAppInteropEventRegistrationBase(WebAppInteropCallback callback)
            {
                _callback = callback;
            }

            #endregion

            #region Methods

            /// <summary>
            /// params packs the arguments of each Trigger overload (none, one or two) into the
            /// array forwarded to the callback.
            /// </summary>
            protected void Invoke(params object[] arguments)
            {
                _callback.Invoke(arguments);
            }

            #endregion

            #region IWebAppInteropEventRegistration members

            /// <summary>
            /// Explicit implementation keeps Id off the class's own surface; it stays 0 until
            /// assigned.
            /// </summary>
            int IWebAppInteropEventRegistration.Id { get; set; }

            #endregion

            #region Other members

            public event WebAppInteropEventRegistrationDelegate Unregistered;

            /// <summary>
            /// Builds the page-side reference: a serialized EventRegistration value plus "id" and
            /// "objectId", for example id 3 with object 7 gives id=3 and objectId=7.
            /// </summary>
            public JToken Serialize(int interopObjectId)
            {
                var result = WebAppInteropValues.CreateSerializedValue(WebAppInteropValueType.EventRegistration);
                result["id"] = ((IWebAppInteropEventRegistration)this).Id;
                result["objectId"] = interopObjectId;

                return result;
            }

            public void Unregister()
            {
                // Only raises Unregistered; the owning event performs the removal and the
                // LastUnregistered check.
                Unregistered?.Invoke(this);
            }

            #endregion
        }

        /// <summary>
        /// Registration for events without arguments; Trigger calls the callback with an empty
        /// argument array.
        /// </summary>
        private class WebAppInteropEventRegistration : WebAppInteropEventRegistrationBase
        {
            #region Construction

            public WebAppInteropEventRegistration(WebAppInteropCallback callback)
                : base(callback)
            {
            }

            #endregion

            #region Methods

            public void Trigger()
            {
                Invoke();
            }

            #endregion
        }

        /// <summary>
        /// Registration for events with one argument, which Trigger forwards as the callback's only
        /// argument.
        /// </summary>
        private class WebAppInteropEventRegistration<TArgument> : WebAppInteropEventRegistrationBase
        {
            #region Construction

            public WebAppInteropEventRegistration(WebAppInteropCallback callback)
                : base(callback)
            {
            }

            #endregion

            #region Methods

            public void Trigger(TArgument argument)
            {
                Invoke(argument);
            }

            #endregion
        }

        /// <summary>
        /// Registration for events with two arguments, forwarded to the callback in the order
        /// given.
        /// </summary>
        private class WebAppInteropEventRegistration<TArgument1, TArgument2> : WebAppInteropEventRegistrationBase
        {
            #region Construction

            public WebAppInteropEventRegistration(WebAppInteropCallback callback)
                : base(callback)
            {
            }

            #endregion

            #region Methods

            public void Trigger(TArgument1 argument1, TArgument2 argument2)
            {
                Invoke(argument1, argument2);
            }

            #endregion
        }

        #endregion
    }
}
