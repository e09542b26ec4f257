/*
 * Receives the screen width when the window view is initialized and whenever it changes.
 */
namespace DorvaLin.Core.Framework.Layout
{
   public interface IWindowViewManager
   {
      void NotifyWindowViewInitialized(int screenWidth);
      void NotifyScreenWidthChanged(int screenWidth);
   }
}
