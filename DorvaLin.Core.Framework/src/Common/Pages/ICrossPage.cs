/*
 * Page view model with a settable progress bar, a read-only progress tracker, a transition style,
 * a close-requested flag and a command for closed notification. A flag and a command let it
 * capture the platform's back action.
 */
using System.Windows.Input;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Common.Progress;

namespace DorvaLin.Core.Framework.Common.Pages
{
    public interface ICrossPage : IBaseViewModel
    {
        IProgressBar ProgressBar { get; set; }
        IProgressTracker ProgressTracker { get; }

        CrossPageTransition Transition { get; }
        bool CloseRequested { get; }

        ICommand NotifyClosedCommand { get; }

        bool CaptureNativeBackAction { get; }
        ICommand NativeBackCommand { get; }
    }
}
