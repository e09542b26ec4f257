/*
 * Creates interop events taking zero, one or two typed arguments, one method for each of the three
 * event interfaces.
 */
namespace DorvaLin.Core.Framework.WebApp.Interop.Events {
    public interface IWebAppInteropEventFactory {
        IWebAppInteropEvent Create();

        IWebAppInteropEvent<TArgument> Create<TArgument>();

        IWebAppInteropEvent<TArgument1, TArgument2> Create<TArgument1, TArgument2>();
    }
}
