/*
 * Interop events that script callbacks can register with, in variants taking zero, one or two
 * arguments. Trigger fires the event with those arguments, and the type parameters are
 * contravariant.
 */
namespace DorvaLin.Core.Framework.WebApp.Interop.Events {
    public interface IWebAppInteropEvent : IWebAppInteropEventBase {
        void Trigger();
    }

    public interface IWebAppInteropEvent<in TArgument> : IWebAppInteropEventBase {
        void Trigger(TArgument argument);
    }

    public interface IWebAppInteropEvent<in TArgument1, in TArgument2> : IWebAppInteropEventBase {
        void Trigger(TArgument1 argument1, TArgument2 argument2);
    }
}
