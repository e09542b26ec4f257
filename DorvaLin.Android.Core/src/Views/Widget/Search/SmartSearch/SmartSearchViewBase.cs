/*
 * Holds the search box, list and message label shared by SmartSearchView and SmartSearchTableView.
 * Subclasses assign these in their constructors and bind them in their SetBindings overrides.
 */
using Android.Content;
using Android.Widget;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Search.SmartSearch
{
    public abstract class SmartSearchViewBase : BindingOwnerLinearLayout, IBindingOwnerWidgetView, IScrollableWidgetView
    {
        protected SmartSearchViewBase(Context context) : base(context)
        {
        }

        /// <summary>
        /// These are protected and not readonly because subclass constructors assign them after
        /// this base constructor has run.
        /// </summary>
        protected SearchEditText SearchBox;
        protected ScrollableListView ListView;
        protected TextView MessageLabel;

        public abstract void SetBindings(DorvaLin.Core.Framework.Widget.WidgetViewModel viewModel);
    }
}
