/*
 * An input device offered to web apps through interop, identified by a type string.
 */
using System;
using DorvaLin.Core.Framework.WebApp.Interop;

namespace DorvaLin.Core.Framework.WebApp.InputDevices {
    public interface IWebAppInputDevice : IWebAppAutoInteropObject {
        string Type { get; }
    }
}
