/*
 * Notified when data loading starts and when it finishes.
 */
namespace DorvaLin.Core.Framework.Data.Loader
{
    public interface IDataLoadingStateChangeListener
    {
        void OnLoadingStarted();
        void OnLoadingFinished();
    }
}
