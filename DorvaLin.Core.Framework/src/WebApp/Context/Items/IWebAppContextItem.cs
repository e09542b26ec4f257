/*
 * A named, typed context item reachable through interop. It has a Valid flag, a TriggerInvalidated
 * method and an Invalidated event. Its Type tells apart single data objects, mass data,
 * aggregations and dependent data objects.
 */
using System;
using DorvaLin.Core.Framework.WebApp.Interop;

namespace DorvaLin.Core.Framework.WebApp.Context.Items {
    public interface IWebAppContextItem : IWebAppAutoInteropObject {
        string Name { get; }

        WebAppContextItemType Type { get; }
 
        bool Valid { get; }

        void TriggerInvalidated();

        event EventHandler Invalidated;

        void Unload();
    }

    public enum WebAppContextItemType {
        DataObject,
        MassData,
        Aggregation,
        DependentDataObjects
    }
}
