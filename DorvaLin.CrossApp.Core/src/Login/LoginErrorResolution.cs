/*
 * Login error handling choice: no action, or navigate back.
 */
namespace DorvaLin.CrossApp.Core.Login
{
    public enum LoginErrorResolution
    {
        NoAction = 0,
        NavigateBack = 1
    }
}
