/*
 * A header container that can hide its bottom border while its owning form shows progress.
 * ApplyContext snapshots the border state and subscribes to the form's progress tracker. The
 * handler then switches the border and notifies through the main thread dispatcher, and OnUnload
 * unsubscribes.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Widget.Container;

namespace DorvaLin.Core.Framework.Widget.Header
{
    public abstract class HeaderViewModel : ContainerViewModel<IBaseWidgetDefinition>
    {
        public abstract IHeaderContent Content { get; }

        protected readonly IMainThreadDispatcher MainThreadDispatcher;
        private bool _defaultBottomBorderVisible;

        public bool HideBottomBorderDuringProgress { get; set; }

        public bool BottomBorderVisible { get; set; } = true;

        protected HeaderViewModel(IMainThreadDispatcher mainThreadDispatcher)
        {
            MainThreadDispatcher = mainThreadDispatcher;
        }

        public override async Task ApplyContext(IContext context)
        {
            if (HideBottomBorderDuringProgress)
            {
                // The border returns to the value it has at this moment once progress ends, so
                // direct changes made later are overwritten then.
                _defaultBottomBorderVisible = BottomBorderVisible;
                OwnerForm.ProgressTracker.ProgressChanged += OnProgressChanged;
            }

            await base.ApplyContext(context);
        }

        public virtual void InitializeContent()
        {
        }

        private void OnProgressChanged(object sender, ProgressChangedEventArgs eventArgs)
        {
            // Checked again here, so clearing the flag after subscribing stops further border
            // changes.
            if (!HideBottomBorderDuringProgress)
            {
                return;
            }

            if (eventArgs.HasProgress)
            {
                BottomBorderVisible = false;
            }
            else
            {
                BottomBorderVisible = _defaultBottomBorderVisible;
            }

            // The notification is sent through the dispatcher so that it is raised on the main
            // thread.
            MainThreadDispatcher.Invoke(() => OnPropertyChanged(nameof(HeaderViewModel.BottomBorderVisible)));
        }

        public override void OnUnload()
        {
            // OwnerForm can be null here, and then no tracker is unsubscribed.
            if (OwnerForm != null)
            {
                OwnerForm.ProgressTracker.ProgressChanged -= OnProgressChanged;
            }

            base.OnUnload();
        }
    }
}
