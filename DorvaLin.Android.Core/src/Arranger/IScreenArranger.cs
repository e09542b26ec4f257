/*
 * Layout strategy that LoginView notifies on create, keyboard change, first-time login and
 * destroy.
 */
namespace DorvaLin.Android.Core.Arranger
{
    internal interface IScreenArranger
    {
        void OnKeyboardVisibilityChanged(bool isKeyboardVisible);
        void OnCreate();
        void OnDestroy();
        void FirstTimeLoginChanged();
    }
}
