/*
 * Progress tracker that can be started and finished, can nest sub-trackers through register and
 * unregister, raises ProgressChanged and reports HasProgress; OnUnload ends its use.
 */
namespace DorvaLin.Core.Framework.Common.Progress
{
    public interface IProgressTracker
    {
        bool HasProgress { get; }

        event ProgressChangedEventHandler ProgressChanged;

        void RegisterSubTracker(IProgressTracker progressTracker);
        void UnregisterSubTracker(IProgressTracker progressTracker);

        void Start();
        void Finish();

        void OnUnload();
    }
}
