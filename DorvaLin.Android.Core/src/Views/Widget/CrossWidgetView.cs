/*
 * Android widget view that pairs a widget view model with a cross-platform view wrapper.
 */
using Android.Views;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget
{
    public class CrossWidgetView : CrossWidgetViewBase<View>
    {
        public CrossWidgetView(IWidgetViewModel viewModel, ICrossView<View> view)
            : base(viewModel, view)
        {
        }

        /// <summary>
        /// Wraps the raw view with CrossView.Create, then chains to the main constructor.
        /// </summary>
        public CrossWidgetView(IWidgetViewModel viewModel, View platformView, string name = null)
            : this(viewModel, CrossView.Create(platformView, name))
        {
        }
    }
}
