/*
 * Hooks for login, logout, main app start, and moving between background and foreground.
 */
namespace DorvaLin.Core.Framework.Lifecycle
{
   public interface IApplicationLifecycleService
   {
      void OnLogin();

      void OnAppMainStarted();
      void OnAppMainGetIntoBackground();
      void OnAppMainGetIntoForeground();

      void OnLogout();
   }
}
