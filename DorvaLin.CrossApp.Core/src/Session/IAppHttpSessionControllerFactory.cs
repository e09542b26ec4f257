/*
 * Creates the HTTP session controller for the given parameters and session.
 */
namespace DorvaLin.CrossApp.Core.Session
{
    internal interface IAppHttpSessionControllerFactory
    {
        IAppHttpSessionController Create(AppSessionParameters parameters, IInternalAppSession appSession);
    }
}
