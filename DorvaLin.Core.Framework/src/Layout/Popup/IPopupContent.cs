/*
 * The base popup content contract: a progress tracker with a settable bar, asynchronous loading,
 * and hooks for being hidden, shown again and unloaded.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Progress;

namespace DorvaLin.Core.Framework.Layout.Popup
{
    public interface IPopupContent
    {

        IProgressTracker ProgressTracker { get; }
        void SetProgressBar(IProgressBar progressBar);

        Task LoadAsync();

        void OnHidden();
        void OnShownAgain();

        void OnUnload();

    }
}
