/*
 * Extends a host form: once SetupExtensionForm links it to a host, it follows the host's attach
 * and detach to parents, takes its style from the host, and nests its progress tracker under the
 * host's tracker. OnUnload undoes the event subscriptions and the tracker registration, then drops
 * the host reference. Until SetupExtensionForm runs, it behaves like a plain form view model.
 */
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Scripting;

namespace DorvaLin.Core.Framework.Form
{
    internal class ExtensionFormViewModel
        : FormViewModel
    {
        private IFormViewModel _hostFormViewModel;

        public override FormStyle Style
        {
            // With a host set, the host's style wins, so a value written through the setter only
            // takes effect when there is no host.
            get { return _hostFormViewModel?.Style ?? base.Style; }
            set { base.Style = value; }
        }

        public ExtensionFormViewModel(
            INavigationService navigationService,
            IScriptContextRepository scriptContextRepository,
            ICrossDispatcher crossDispatcher,
            IMainThreadDispatcher mainThreadDispatcher,
            IWindowManager windowManager,
            IProgressTracker progressTracker = null)
            : base(
                  navigationService,
                  scriptContextRepository,
                  crossDispatcher,
                  mainThreadDispatcher,
                  windowManager,
                  progressTracker)
        {
        }

        /// <summary>
        /// hostFormViewModel must be non-null, because it is dereferenced straight away. The host
        /// gets this form, the handlers forward its parent changes, and the host's progress now
        /// includes this form's progress.
        /// </summary>
        public void SetupExtensionForm(IFormViewModel hostFormViewModel)
        {
            _hostFormViewModel = hostFormViewModel;
            _hostFormViewModel.AttachExtensionForm(this);
            _hostFormViewModel.AttachedToParent += OnHostFormAttachedToParent;
            _hostFormViewModel.DetachedFromParent += OnHostFormDetachedFromParent;

            _hostFormViewModel?.ProgressTracker.RegisterSubTracker(ProgressTracker);
        }

        /// <summary>
        /// Mirrors the host: when the host joins a parent, this form joins the same parent.
        /// </summary>
        private void OnHostFormAttachedToParent(IFormViewModel sender, IFormParent formParent)
        {
            ((IFormViewModel)this).AttachToParent(formParent);
        }

        private void OnHostFormDetachedFromParent(IFormViewModel sender, IFormParent formParent)
        {
            ((IFormViewModel)this).DetachFromParent(formParent);
        }

        public override void OnUnload()
        {
            // The null check lets a repeated OnUnload, or one without a prior setup, go straight
            // to the base cleanup.
            if (_hostFormViewModel != null)
            {
                // Unsubscribing keeps the host from forwarding parent changes to an unloaded form
                // and from holding it through its delegates.
                _hostFormViewModel.AttachedToParent -= OnHostFormAttachedToParent;
                _hostFormViewModel.DetachedFromParent -= OnHostFormDetachedFromParent;

                _hostFormViewModel.ProgressTracker.UnregisterSubTracker(ProgressTracker);

                _hostFormViewModel = null;
            }

            base.OnUnload();
        }
    }
}
