/*
 * View-model base for pages. It holds a progress bar and tracker, display preferences, and a
 * CloseRequested flag that a close request sets with change notification. The generic subclass
 * adds a result that callers await through GetResultAsync. That result completes when the page
 * requests close, either with a supplied value or with default. OnUnload also unloads the progress
 * tracker before the base view-model unload.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Layout;

namespace DorvaLin.Core.Framework.Common.Pages
{
   public abstract class CrossPage : BaseViewModel, ICrossPage
   {
      /// <summary>
      /// Starts as the shared NullProgressBar.Instance rather than null.
      /// </summary>
      private IProgressBar _progressBar = NullProgressBar.Instance;

      public IProgressBar ProgressBar
      {
         get => _progressBar;
         // No equality check here, so every assignment, even of the same bar, calls
         // OnProgressBarChanged.
         set
         {
            _progressBar = value;
            OnProgressBarChanged();
         }
      }

      public IProgressTracker ProgressTracker { get; } = new ProgressTracker();
      public virtual CrossPageTransition Transition => CrossPageTransition.Slide;

      public virtual Base.Resource.Color? BackgroundColor => null;

      public virtual CrossPreferredDeviceOrientation PreferredOrientation => CrossPreferredDeviceOrientation.Any;

      public bool CloseRequested
      {
         get => _closeRequested;
         set
         {
            // Notification is raised only on an actual change, so repeated close requests notify
            // once.
            if (_closeRequested == value)
               return;

            _closeRequested = value;
            OnPropertyChanged(nameof(CloseRequested));
         }
      }

      /// <summary>
      /// Each read creates a new command that calls OnUnload when executed.
      /// </summary>
      public ICommand NotifyClosedCommand => new SimpleCommand(OnUnload);

      public virtual bool CaptureNativeBackAction => false;
      public virtual ICommand NativeBackCommand => null;

      protected virtual void OnProgressBarChanged()
      {
      }

      protected void RequestClose()
      {
         InternalRequestClose();
      }

      private bool _closeRequested;

      /// <summary>
      /// The single path that sets CloseRequested. CrossPage&lt;T&gt; overrides it so that a plain
      /// RequestClose also completes the result.
      /// </summary>
      private protected virtual void InternalRequestClose()
      {
         CloseRequested = true;
      }

      public override void OnUnload()
      {
         ProgressTracker?.OnUnload();

         base.OnUnload();
      }
   }

   /// <summary>
   /// The result task is created once per page and can complete only once. Any later TrySetResult
   /// is ignored, so the first close decides the result.
   /// </summary>
   public class CrossPage<T> : CrossPage, ICrossPage<T>
   {
      private readonly TaskCompletionSource<T> _resultTaskCompletionSource;

      public CrossPage()
      {
         _resultTaskCompletionSource = new TaskCompletionSource<T>();
      }

      protected void RequestCloseWithResult(T result)
      {
         // Calls the base implementation directly, skipping the override below. This matters
         // because the override would complete the task with default before the real result could
         // be set.
         base.InternalRequestClose();
         _resultTaskCompletionSource.TrySetResult(result);
      }

      private protected override void InternalRequestClose()
      {
         base.InternalRequestClose();
         // Closing without a result completes waiting callers with default, for example null or 0,
         // so they are not left waiting.
         _resultTaskCompletionSource.TrySetResult(default);
      }

      /// <summary>
      /// Completes only after a close request. Until then the caller waits.
      /// </summary>
      public async Task<T> GetResultAsync()
      {
         return await _resultTaskCompletionSource.Task;
      }
   }
}
