/*
 * Common base of interop events. Registering a callback returns a registration handle, and
 * FirstRegistered and LastUnregistered are events tied to the first and last registration.
 */
using System;
using DorvaLin.Core.Framework.WebApp.Interop.Callbacks;

namespace DorvaLin.Core.Framework.WebApp.Interop.Events {
    public interface IWebAppInteropEventBase {
        IWebAppInteropEventRegistration RegisterCallback(WebAppInteropCallback callback);

        event EventHandler FirstRegistered;

        event EventHandler LastUnregistered;

        void Unload();
    }
}
