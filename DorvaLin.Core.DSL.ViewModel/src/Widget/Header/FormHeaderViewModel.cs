/*
 * Forwards visibility changes from toolbar items to a FormHeaderContent, which reports them as a
 * change to the overflow items. The handler is removed from all toolbars before children are
 * replaced and added to all of them afterwards. It is also added for each toolbar added on its
 * own, and removed from every toolbar on unload.
 */
using System;
using System.Linq;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.Framework.Widget.Header;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Header
{
    public class FormHeaderViewModel : HeaderViewModel
    {
        private readonly FormHeaderContent _content;

        public override IHeaderContent Content => _content;

        public FormHeaderViewModel(IMainThreadDispatcher mainThreadDispatcher)
            : base(mainThreadDispatcher)
        {
            _content = new FormHeaderContent(this);
        }

        /// <summary>
        /// Detaches from the current toolbars before the children are replaced, so toolbars that
        /// get dropped stop notifying this header.
        /// </summary>
        protected override void OnBeforeSetChildren()
        {
            base.OnBeforeSetChildren();

            foreach (var toolbar in Children.OfType<ToolbarViewModel>())
            {
                toolbar.ItemVisibilityChanged -= OnToolbarItemVisibilityChanged;
            }
        }

        /// <summary>
        /// Attaches to every toolbar in the new child set.
        /// </summary>
        protected override void OnAfterSetChildren()
        {
            base.OnAfterSetChildren();

            foreach (var toolbar in Children.OfType<ToolbarViewModel>())
            {
                toolbar.ItemVisibilityChanged += OnToolbarItemVisibilityChanged;
            }
        }

        /// <summary>
        /// Toolbars added one at a time through this path need their own subscription as well.
        /// </summary>
        protected override void OnAfterChildAdded(WidgetViewModel widgetViewModel)
        {
            base.OnAfterChildAdded(widgetViewModel);

            if (widgetViewModel is ToolbarViewModel toolbar)
            {
                toolbar.ItemVisibilityChanged += OnToolbarItemVisibilityChanged;
            }
        }

        private void OnToolbarItemVisibilityChanged(object sender, EventArgs eventArgs)
        {
            _content.OnOverflowItemVisibilitiesChanged();
        }

        public override void OnUnload()
        {
            // The handlers are detached before the content is unloaded and before the base unload.
            foreach (var toolbar in Children.OfType<ToolbarViewModel>())
            {
                toolbar.ItemVisibilityChanged -= OnToolbarItemVisibilityChanged;
            }

            _content.OnUnload();

            base.OnUnload();
        }
    }
}
