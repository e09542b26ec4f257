/*
 * Builds the Android view for each generic cross-platform control interface. Some controls are
 * inflated from layout resources through the Activity's LayoutInflater, and the rest are
 * constructed directly with the inherited Context. The web view is the only control that is given
 * the application Context instead. Each call returns a new view, and no state is kept between
 * calls.
 */
using Android.Content;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Controls.Header;
using DorvaLin.Android.Core.Views.Controls.List;
using DorvaLin.Android.Core.Views.Controls.Panel;
using DorvaLin.Android.Core.Views.Controls.Search;
using DorvaLin.Android.Core.Views.Controls.Standard;
using DorvaLin.Android.Core.Views.Controls.Text;
using DorvaLin.Android.Core.Views.Controls.Toolbar;
using DorvaLin.Android.Core.Views.Controls.Web;
using DorvaLin.Android.Core.Web.Interop.Bridge;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.Controls.Header;
using DorvaLin.Core.Framework.Common.Controls.List;
using DorvaLin.Core.Framework.Common.Controls.Panel;
using DorvaLin.Core.Framework.Common.Controls.Search;
using DorvaLin.Core.Framework.Common.Controls.Standard;
using DorvaLin.Core.Framework.Common.Controls.Text;
using DorvaLin.Core.Framework.Common.Controls.Toolbar;
using DorvaLin.Core.Framework.Common.Controls.Web;
using DorvaLin.Core.Framework.Common.Web.Interop.Registry;

namespace DorvaLin.Android.Core.Views.Controls
{
    public class CrossControlFactory : ControlFactory, ICrossControlFactory
    {
        public ICrossLabelControl CreateLabel()
        {
            return Inflate<LabelControl>(Resource.Layout.Control_Label);
        }

        public ICrossIconLabelControl CreateIconLabel()
        {
            return new IconLabelControl(Context);
        }

        public ICrossTextBlockControl CreateTextBlock()
        {
            return Inflate<TextBlockControl>(Resource.Layout.Control_TextBlock);
        }

        public ICrossCaptionedTextBlockControl CreateCaptionedTextBlock()
        {
            return new CaptionedTextBlockControl(Context);
        }

        /// <summary>
        /// Both the return type and the constructed class are qualified with the Text namespace.
        /// The imported Search namespaces do not decide which search box is produced.
        /// </summary>
        public DorvaLin.Core.Framework.Common.Controls.Text.ICrossSearchBoxControl CreateSearchBox()
        {
            return new Text.SearchBoxControl(Context);
        }

        public ICrossAutoSizeListControl CreateAutoSizeList()
        {
            return Inflate<AutoSizeListControl>(Resource.Layout.Control_AutoSizeList);
        }

        /// <summary>
        /// The list is generic over its item view model type. The constraint restricts items to
        /// BaseViewModel subclasses, matching the interface's signature.
        /// </summary>
        public ICrossRenderableListControl<TItem> CreateRenderableList<TItem>() where TItem : BaseViewModel
        {
            return new RenderableListControl<TItem>(Context);
        }
        
        public ICrossHeaderControl CreateHeader()
        {
            return Inflate<HeaderControl>(Resource.Layout.Control_Header);
        }

        public ICrossToolbarControl CreateToolbar()
        {
            return new ToolbarControl(Context);
        }

        /// <summary>
        /// The control is built on ApplicationContext, so its own Context is the application and
        /// not the Activity. WebViewControl opens external links through the application context
        /// with a new-task flag, consistent with having no Activity at hand.
        /// </summary>
        public ICrossWebViewControl CreateWebView()
        {
            return new WebViewControl(Context.ApplicationContext);
        }

        public ICrossMessageControl CreateMessage()
        {
            return new MessageControl(Context);
        }

        public ICrossLayoutableContainerControl CreateLayoutableContainer()
        {
            return new LayoutableContainerControl(Context);
        }

        public ICrossTabSelectorControl CreateTabSelector()
        {
            return new TabSelectorControl(Context);
        }

        public ICrossSpacerControl CreateSpacer()
        {
            return new SpacerControl(Context);
        }

        public ICrossDropdownControl CreateDropdown()
        {
            return new DropdownControl(Context);
        }

        public ICrossCheckboxControl CreateCheckbox()
        {
            return new CheckboxControl(Context);
        }

        /// <summary>
        /// The cast throws if Context is not an Activity and yields null if Context is null.
        /// Inflating with a null parent ignores the root's layout_ attributes. An inflated root of
        /// another type gives null rather than an exception.
        /// </summary>
        T Inflate<T>(int layout) where T : global::Android.Views.View
        {
            return ((global::Android.App.Activity)Context)?.LayoutInflater.Inflate(layout, null) as T;
        }
    }
}
